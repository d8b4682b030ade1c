/*
 * Text element drawn through a TextMesh that the Font fills from the text and fontParams. Setters
 * only change fontParams and raise needRebuild, and Update rebuilds the mesh at most once per
 * frame, unless SetText or ForcedRebuildText rebuilds it at once. Stroke, glow and shadow effects
 * swap the material's distance-field shader and re-apply the shared smoothing values. autoSize
 * feeds the element's size into the text area, while autoSizeRevers sizes the element from the
 * laid-out text.
 */
using System;
using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// Label.
	/// </summary>
	/// 
	public class Label : MeshRendererElement
	{
		// font data 
		
		private string _text;
		
		private Font _font;

		public TextParam fontParams;
		
		// auto size 

		public bool autoSize;

		public bool autoSizeRevers;
		
		// Render mode

		private LabelEffect activeEffect;

		public static Shader sdfShaderNormal;

		public static Shader sdfShaderStroke;

		public static Shader sdfShaderOverGlow;

		public static Shader sdfShaderDropShadow;

		private static Shader shader_Alpha;

		/// <summary>
		/// Set only while the Font fills the mesh, so code running inside that call can find the
		/// label being built.
		/// </summary>
		public static Label currentRebuilding;
		
		static Label()
		{
			// The shaders are looked up once by name and shared by every label.
			sdfShaderNormal = Shader.Find ("LanteTra/Gui/Font/DistantionField");
			shader_Alpha = Shader.Find ("LanteTra/Gui/Font/Alpha");
			
			sdfShaderDropShadow = Shader.Find ("LanteTra/Gui/Font/DistantionFieldDropShadow");
			sdfShaderStroke = Shader.Find ("LanteTra/Gui/Font/DistantionFieldStroke");
			sdfShaderOverGlow = Shader.Find ("LanteTra/Gui/Font/DistantionFieldOverGlow");

			UnityEngine.Debug.developerConsoleVisible = true;
		}
		
		private TextMesh textMesh;

		public Label (Unit height = default(Unit), TextAlign align = TextAlign.left, TextVAlign valign = TextVAlign.top, Material sharedMaterial = null)
			: this (null, height, align, valign, sharedMaterial) {}
		

		private float _sdf_smooth = 0.1f;
		private  float _sdf_threshold = 0.5f;

		private FontRenderMode fontRenderMode;

		/// <summary>
		/// The material is assigned before the font because the font setter writes the font texture
		/// into it. A size of zero or less falls back to the font's base size.
		/// </summary>
		public Label (Font font, Unit size = default(Unit), TextAlign align = TextAlign.left, TextVAlign valign = TextVAlign.top, Material sharedMaterial = null) 
		{
			if (sharedMaterial != null)
			{
				cashedObject.meshRenderer.sharedMaterial = 
					material = sharedMaterial;
				
				// Update leaves the texture of this shared material alone.
				materialIsShared = true;
			}
			else cashedObject.meshRenderer.sharedMaterial = 
					material = GetMaterial(sdfShaderNormal);

			autoSize = true;

			fontParams = TextParam.Default;
			textMesh = new TextMesh();
			textMesh.mesh = cashedObject.mesh;
			this.font = font ?? Font.Get(null);
			
			fontParams.charSize = size.value > 0 ? size : new Unit(this.font.sizeBase);
			fontParams.align = align;
			fontParams.valign = valign;

			SetFontRenderMode(this.font.renderMode);

			RenderMode_Reset();

			_sdf_smooth = 0.1f;
			_sdf_threshold = 0.5f;

			SDF_ApplaySharedParams();
		}

		event EventHandler ontextRebuild;

		public Label OnTextRebuild(EventHandler handler)
		{
			ontextRebuild += handler;
			return this;
		}

		/// <summary>
		/// Unsubscribes a handler that was added with OnTextRebuild.
		/// </summary>
		public new Label OnClick_Remove(EventHandler handler)
		{
			ontextRebuild -= handler;
			return this;
		}

		public override void Event(Event evnt)
		{
			// The rebuild notice is handled here and is not passed on to the base class.
			if(evnt.eventType == EventType.textRenderingComplite)
			{
				if (ontextRebuild != null)
					ontextRebuild(this, evnt);
					
				return;
			}
			
			base.Event(evnt);
		}
		
		public Font font 
		{
			get 
			{
				return _font;
			}
			set 
			{
				 _font = value;

				fontParams.needRebuild = true;

				// Writes the new font's atlas into the material, and flags a rebuild because the
				// glyph layout depends on the font.
				material.SetTexture("_MainTex", _font.fontTexture);
			}
		}

		#region Layout

		// auto Size

		public Label SetAutosize(bool autosize = true, bool revers = false)
		{
			autoSize = autosize;
			autoSizeRevers = revers;
			return this;
		}

		public Label SetLineHeight(float lineSize)
		{
			fontParams.lineHeight = lineSize;
			
			fontParams.needRebuild = true;
			
			return this;
		}
		
		public Label SetFontSize(Unit size)
		{
			fontParams.charSize = size;
			
			fontParams.needRebuild = true;
			
			return this;
		}
		
		public Label SetAlign(TextAlign direction)
		{
			fontParams.align = direction;
			
			fontParams.needRebuild = true;
			
			return this;
		}

		public Label SetVAlign(TextVAlign valign)
		{
			fontParams.valign = valign;
			
			fontParams.needRebuild = true;
			
			return this;
		}

		public Label SetTextAreaSize(Vector2 size)
		{
			fontParams.areaSize = size;
			
			fontParams.needRebuild = true;
			
			return this;
		}
		
		#endregion

		#region SDF render 

		public Label SDF_SetThreshold(float smooth = 0.1f, float threshold = 0.5f)
		{
			_sdf_smooth = smooth;
			
			_sdf_threshold = threshold;
			
			material.SetFloat("_Smooth", smooth);
			material.SetFloat("_Threshold", threshold);
			
			return this;
		}
		
		/// <summary>
		/// Called after each shader swap to push the stored smoothing, threshold and
		/// _matrixMeshModif values to the material.
		/// </summary>
		void SDF_ApplaySharedParams()
		{
			material.SetFloat("_Smooth", _sdf_smooth);
			material.SetFloat("_Threshold", _sdf_threshold);
			material.SetVector("_MeshModifMatrix", _matrixMeshModif);
		}
		
		public Label SDF_Effect_None()
		{
			if (activeEffect != LabelEffect.none)
			{
				material.shader = sdfShaderNormal;
				
				SDF_ApplaySharedParams();
				
				activeEffect = LabelEffect.none;
			}

			return this;
		}
		
		public Label SDF_Effect_Stroke(Color color, float width, float smooth = 0.8f)
		{
			// The shader changes only when the effect changes; the effect's width, smoothing and
			// colour are written on every call.
			if (activeEffect != LabelEffect.stroke)
			{
				material.shader = sdfShaderStroke;
				activeEffect = LabelEffect.stroke;
				SDF_ApplaySharedParams();
			}
			
			material.SetFloat("_effect_Width", width);
			material.SetFloat("_effect_Smooth", smooth);
			material.SetColor("_effect_Color", color);
			
			return this;
		}
		
		public Label SDF_Effect_Overglow(Color color, float width, float smooth)
		{
			if (activeEffect != LabelEffect.overGlow)
			{
				material.shader = sdfShaderOverGlow;
				activeEffect = LabelEffect.overGlow;
				SDF_ApplaySharedParams();
			}
			
			material.SetFloat("_effect_Width", width);
			material.SetFloat("_effect_Smooth", smooth);
			material.SetColor("_effect_Color", color);
			
			return this;
		}
		
		public Label SDF_Effect_DropShadow(Color color, float width = 0.1f, float smooth = 0.33f, Vector2 offset = default(Vector2))
		{
			if (activeEffect != LabelEffect.dropShadow)
			{
				material.shader = sdfShaderDropShadow;
				
				activeEffect = LabelEffect.dropShadow;
				
				SDF_ApplaySharedParams();
			}
			
			material.SetFloat("_effect_Width",  width);
			material.SetFloat("_effect_Smooth",  smooth);
			material.SetColor("_effect_Color", color);
			
			// Converts the pixel offset to texture space: (2,-2) on a 512-pixel atlas is about
			// (0.0039,-0.0039).
			material.SetVector("_effect_Offset", new Vector4(offset.x/ _font.fontTexture.width , offset.y / _font.fontTexture.height));
			
			return this;
		}
		
		#endregion

		public Label MakeDynamic()
		{
			textMesh.mesh.MarkDynamic();

			return this;
		}

		/// <summary>
		/// Without rebuilInmediatly, the mesh is rebuilt on the next Update.
		/// </summary>
		public Label SetText(string te, bool rebuilInmediatly = false)
		{
			if (removed)
				throw new Exception("Set text to removed label");
			
			text = te;

			if (rebuilInmediatly)		
				RebuildTextMesh();
		
			return this;
		}
		
		public string text
		{
			get { return _text; }
			
			set 
			{
				_text = value;
				
				fontParams.needRebuild = true;
			}
		}

		//********************************************
		// Render

		protected override void Render_Blending(RMode_Blending blending)
		{
			// Both blend modes select the same shader for a given font render mode.
			switch(blending)
			{
			case RMode_Blending.normal :  
				switch(fontRenderMode)
				{
				case FontRenderMode.destantionField: material.shader = sdfShaderNormal; break;
				case FontRenderMode.pixelCorrection : material.shader = shader_Alpha; break;
				}		                     	
				break;
			
			case RMode_Blending.additive :
				switch(fontRenderMode)
				{
				case FontRenderMode.destantionField: material.shader = sdfShaderNormal; break;
				case FontRenderMode.pixelCorrection : material.shader = shader_Alpha; break;
				} 
				break;
			}
		}

		public Label SetColorFilling()
		{
			fontParams.textColor = UnityEngine.Color.white;
			fontParams.colorFilling = FontColorFilling.solid;

			// Vertex colours carry the fill, so the mesh colour mode is set to multiply.
			Render_MeshColor(RMode_MeshColor.multiplay);
			
			fontParams.needRebuild = true;
			
			return this;
		}

		public Label SetColorFilling(Color color, FontColorFilling fillingType = FontColorFilling.solid)
		{
			fontParams.textColor = color;

			fontParams.colorFilling = fillingType;

			Render_MeshColor(RMode_MeshColor.multiplay);
			
			fontParams.needRebuild = true;
			
			return this;
		}

		public Label SetColorFilling(Color color, Color color2, FontColorFilling fillingType = FontColorFilling.verticalGradient)
		{
			fontParams.textColor = color;
			fontParams.textColor2 = color2;
			fontParams.colorFilling = fillingType;
			
			fontParams.needRebuild = true;

			Render_MeshColor(RMode_MeshColor.multiplay);

			return this;
		}

		public Label SetFonts()
		{
			return this;
		}

		public Label SetEmbedProcess(System.Action<TextEmbed> onEmbed)
		{
			textMesh.embedProcess = onEmbed;

			return this;
		}

		/// <summary>
		/// Distance-field fonts get the normal distance-field shader; pixelCorrection keeps the
		/// current shader.
		/// </summary>
		private Label SetFontRenderMode(FontRenderMode mode)
		{
			fontRenderMode = mode;

			switch(mode)
			{
				case FontRenderMode.destantionField : material.shader = Label.sdfShaderNormal; break;
				case FontRenderMode.pixelCorrection: break;
			}


			return this;
		}

		public Label ForcedRebuildText()
		{
			RebuildTextMesh();
			return this;
		}

		void RebuildTextMesh()
		{
			if (textMesh == null)
			{
				UnityEngine.Debug.LogError("Try change text mesh on removed label");
				Develop.DevTools.Report("Try change text mesh on removed label", string.Empty, Develop.ReportLevel.warning);
				return;
			}
			
			if (_font == null)
				_font = Font.Get(null);
			
			// Empty or null text just clears the mesh; no size change or rebuild event follows.
			if (_text == string.Empty || _text == null)
			{
				textMesh.mesh.Clear();
				return;
			}
			
			currentRebuilding = this;
			
			font.SetTextMesh(_text, ref fontParams, textMesh, owner);

			currentRebuilding = null;

			// The element's size follows the laid-out text, and the height adds one character
			// height. For calculatedSize.y of 40 and a charSize of 0.05 screen heights on a screen
			// 1080 pixels high, the height is 40 + 54 = 94 pixels, plus pixelSizeCorrect.
			if (autoSizeRevers)
			{
				width = new Unit(fontParams.calculatedSize.x + pixelSizeCorrect.left + pixelSizeCorrect.right);

				if (fontParams._charSize.type == SUnit.screenHeight)
					height = new Unit(fontParams.calculatedSize.y + fontParams._charSize.value * owner.screenHeight + pixelSizeCorrect.bottom + pixelSizeCorrect.top);
				else
					height = new Unit(fontParams.calculatedSize.y + fontParams._charSize.value + pixelSizeCorrect.bottom + pixelSizeCorrect.top);
			}

			// The rebuild event is raised through Event, and only when someone is listening.
			if (ontextRebuild != null)
			{
				Event eve = new Event();

				eve.eventType = EventType.textRenderingComplite;

				Event(eve);
			}
		}

		/// <summary>
		/// Stores the size and the client rect without calling the base. The text area changes only
		/// when the size differs, so an unchanged size causes no rebuild.
		/// </summary>
		public override Element SetSize(Vector2 v2NS)
		{
			v2Size = v2NS;
			
			if (autoSize && v2NS != fontParams.areaSize)
			{
				fontParams.areaSize = v2NS;
				
				fontParams.needRebuild = true;
			}
			
			_clientRect = new StyleRect(v2Position.x, v2Position.y, v2Position.x + v2Size.x, v2Position.y + v2Size.y, SUnit.pixel);

			return this;
		}

		/// <summary>
		/// Points on the edges count as inside.
		/// </summary>
		public override bool TestPoint(Vector2 v2CursorPoint)
		{
			if (v2CursorPoint.x <  v2Position.x)
				return false;
			
			if (v2CursorPoint.y <  v2Position.y)
				return false;
			
			if (v2CursorPoint.x >  v2Position.x + v2Size.x)
				return false;
			
			if (v2CursorPoint.y >  v2Position.y + v2Size.y)
				return false;
			
			return true;
		}

		public override void Update ()
		{
			if (this.font != null && fontParams.needRebuild)
			{
				RebuildTextMesh();
				
				// A shared material keeps its own texture.
				if (!materialIsShared) 
					material.SetTexture("_MainTex", _font.fontTexture);
				
				fontParams.needRebuild = false;
			}
			
			base.Update ();
		}
	}
}
