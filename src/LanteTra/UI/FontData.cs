using UnityEngine;
using LanteTra;

namespace LanteTra.UI
{
	public class FontGlyph
	{
		/// <summary>
		/// Размер на плоскости
		/// </summary>
		public Vector2 planeSize;
		/// <summary>
		/// смещение добавки горизонтальной позиции символа после отрисовки
		/// </summary>
		public float addX;
		/// <summary>
		/// Коррегировка положения на плоскости
		/// </summary>
		public Vector2 planeOffset;
		/// <summary>
		/// размеры символа на текстуре
		/// </summary>
		public Vector2 uvSize;
		/// <summary>
		/// позиция символа на текстуре
		/// </summary>
		public Vector2 uvPosition;

		int unicode;
		public bool placedOnTexture;
		public bool borderApplay;

		public FontGlyph(int unic)
		{
			unicode = unic;
		}

		/// <summary>
		/// Copies only the plane metrics. The uv fields and borderApplay keep their defaults and
		/// placedOnTexture is false, so the copy must be placed on a texture again before use.
		/// </summary>
		FontGlyph(int unic, FontGlyph src)
		{
			planeSize = src.planeSize;
			addX = src.addX;
			planeOffset = src.planeOffset;
			placedOnTexture = false;
			unicode = unic;
		}

		public FontGlyph GetReference()
		{
			return new FontGlyph(unicode, this);
		}
	}

	//текстурные параметры шрифта 
	public struct FontParams
	{
		public Vector2 horizOrigin;
		public float horizAdd;
		public Vector2 vertOrigin;
		public float vertAdd;
		public int blurBorder;
		public int spacing;

		/// <summary>
		/// The argument is ignored. It exists only because a struct could not declare a
		/// parameterless constructor. The defaults are a blur border of 1 and a spacing of 3.
		/// </summary>
		public FontParams(int a)
		{
			horizOrigin = Vector2.zero;
			vertOrigin = Vector2.zero;
			blurBorder = 1;
			spacing = 3;
		
			horizAdd = 0;
			vertAdd = 0;
		}
	}

	//характеристика гарнитуры шрифта прочитана из данных шрифта 
	public struct FontFaceParams
	{
		public float baseSize;
		public float baseLine;
		public float baseLineHeight;

		public static FontFaceParams GetDef()
		{
			return new FontFaceParams(){
				  baseLine =0 ,};
		}
	}
}
