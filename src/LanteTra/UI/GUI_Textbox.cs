using UnityEngine;
using System;

namespace LanteTra.UI
{
	/// <summary>
	/// встраевания. что это.. пришло время обьяснить это.. 
	/// вложение это спрайт с определенным тегом имени   
	/// </summary>
	public class TextEmbed
	{
		public string name;
		public Vector2 position;
		public Action<TextEmbed> finalProcessing;
		public Unit width;
	}

	public class TextMesh
	{
		public Mesh mesh;
		public Vector3[] vert;
		public Vector2[] uv;
		public Vector3[] normal;
		public Color[] cols;
		public int[] tris;
		public int charCount = -1;
		public System.Action<TextEmbed> embedProcess;
	}

	//параметры генерации текста
	public struct TextParam
	{
		public bool needRebuild;
		/// <summary>
		/// Backing field for charSize. Writing it directly skips setting needRebuild.
		/// </summary>
		internal Unit _charSize ;

		public static TextParam Default
		{
			get{
				// The initializer sets charSize through its property, so Default already has
				// needRebuild set. An areaSize of (-1, -1) sizes both axes from the text.
				return new TextParam(){
					align = TextAlign.left,
						valign = TextVAlign.top,
						kerning = 1,
						lineHeight = 1,
						areaSize = new Vector2(-1, -1),
						charSize = new Unit(10f),
						pixelSnap = false,
						multyline = true,
						textColor = Color.white,
						textColor2 = Color.white,
						colorFilling = FontColorFilling.none,
				};
			}
		}

		/// <summary>
		/// Every assignment sets needRebuild, even one with an unchanged value.
		/// </summary>
		public Unit charSize{
			get{ return _charSize;}
			set{ _charSize = value; needRebuild = true;}
		}
		/// <summary>
		/// Указания создавать позиции символов. Позиция это центр символа
		/// </summary>
		public bool generatePositionMap;
		/// <summary>
		/// массив позиций на символ
		/// </summary>
		public Vector2[] charPosition;
		/// <summary>
		/// Число напечатанных символов., если указать -1 будут напечатаны все
		/// </summary>
		public int charCount;
		/// <summary>
		/// Область печати текста в пикселах. В случае если область не указана или 0 размер области будет равен 
		/// размеру, занимаемому текстом
		/// Если указана область, то выравнивание горизонтальное и вертикальное будет выполнено относительно области. 
		/// Если х или у под размерами области равны -1 размер области будет подобран автоматически
		/// </summary>
		public Vector2 areaSize;
		/// <summary>
		///  Горизантальное выравнивание в пределах размеров области, 
		/// в случае ее отсутствия положение объекта будет задавать положение начала первого символа
		/// </summary>
		public TextAlign align;
		/// <summary>
		/// Вертикальное  выравнивание в пределах размеров области, 
		/// в случае ее отсутствия положение объекта будет задавать положение начала первого символа
		/// </summary>
		public TextVAlign valign;
		/// <summary>
		/// Вычисленные размеры текста,
		/// </summary>
		public Vector2 calculatedSize;
		/// <summary>
		/// кернинг 
		/// </summary>
		public float kerning;
		/// <summary>
		/// множитель высоты линии 
		/// </summary>
		public float lineHeight;
		/// <summary>
		/// Отступ символова от позиции курсором: нужно для ступеньчатых шрифтов всяких Шрифта Особеные.
		/// </summary>
		public float lineOffset;
		/// <summary>
		///  округление позиции символа относительно пиксельной решетки. подчеркивает пиксельность шрифта. если есть необходимость.
		///  В качестве способа аналайсинга действует округление математическое.
		/// </summary>
		public bool pixelSnap;
		/// <summary>
		/// поддержка переноса строк
		/// </summary>
		public bool multyline;

		public Color textColor;
		public Color textColor2;
		public FontColorFilling colorFilling;
	}

}
