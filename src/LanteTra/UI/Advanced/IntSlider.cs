/*
 * Draws a slider with a fixed number of integer positions. One mesh holds the stretched track and
 * a tick mark for every interior position, while the runner is a separate child TexturedRect,
 * moved by changing its left offset. Dragging snaps the touch to the nearest position and assigns
 * value, whose setter calls ValueChanged to reposition the runner. Setup order matters: SetStretch
 * must come before SetTics, which compares textures. SetStretch, SetTics and SetRunner must all
 * come before SetSize or any value change, because those read the sprites, paddings and owner. The
 * buffers belong to each instance and are sized by the tick count.
 */
using System;
using UnityEngine;
namespace LanteTra.UI.Advanced
{
	public class IntSlider: MeshRendererElement
	{
		bool meshInited;
		public Texture texture;
		bool needBuildMesh;
		/// <summary>
		/// Number of selectable positions; values run from 0 to variantCount − 1.
		/// </summary>
		int variantCount;
		/// <summary>
		/// Ticks are drawn only between the two end positions, so 5 variants give 3 ticks, and
		/// fewer than 2 variants give 0.
		/// </summary>
		int ticsCount;
		
		#region Prepared
		/// <summary>
		/// Vertices 0–7 are the track, laid out as in FloatSlider, followed by 4 vertices per tick
		/// starting at 8.
		/// </summary>
		Vector3[] sVertex;
		Vector2[] sUV;
		int[] sTris;
		
		#endregion
		
		#region Runner
		
		protected TexturedRect runner;
		bool fingerBuisy;
		
		#endregion
		
		
		#region DPosition
		Unit stretchCapSize;
		Unit stretchCapPadding;
		Unit spriteCapSize;
		
		AtlasSprite stretchSprite;
		#endregion
		
		#region TicsSprite
		AtlasSprite ticksSprite;
		Unit ticsOffset;
		#endregion
		
		//Runner
		AtlasSprite runnerSprite;
		
		#region Public_Cunstructor
		public IntSlider (int variantsCount)
		{
			
			this.cashedObject.meshRenderer.sharedMaterial = material = Element.GetMaterial (Element.shaderNormal);
			RenderMode_Reset ();
			needBuildMesh = true;
			this.variantCount = variantsCount;
			ticsCount = variantsCount - 2;
			if (ticsCount < 0)
				ticsCount = 0;
			
			// For 5 variants, uSize is 8 + 12 + 4 = 24 vertices and vSize is 18 + 18 + 6 = 42
			// triangle indices.
			int uSize = 8 + ticsCount * 4 + 4;
			int vSize = 6 * 3 + ticsCount * 6 + 6;
			sVertex = new Vector3[uSize];
			sUV = new Vector2[uSize];
			
			sTris = new int[vSize];
			
			// The runner renders above the track (z-index 5) and is set to ignore events, so
			// touches on it reach this slider's own handler.
			runner = new TexturedRect()
				.Style("z-index:5;")
					.SetOuter(true)
					.IgnoreEvents(true)
						.AppendTo(this) as TexturedRect;
						
			OnFingerDown (OnFingerDown);
		}
		#endregion
		
		#region Private_StlotManagerListeners
		void OnFingerDown (Element sender,Event evnt)
		{
			if(fingerBuisy) return;
			fingerBuisy = true;
			var touch = evnt.touchState;
			
			touch.onUpdate += (f) => {
				
				float value = (f.position.x - v2Position.x)/v2Size.x;
				if(value<0)value = 0;
				if(value > 1)value = 1;
				// Snaps to the nearest position by adding 0.5 before truncating. With 5 variants,
				// a fraction of 0.6 gives 4 × 0.6 + 0.5 = 2.9, so position 2.
				int vvalue = (int)((variantCount-1)*value+0.5f);
				// Assigning only on change avoids calling ValueChanged on every touch update.
				if(vvalue!=_value){
					this.value = vvalue;
				}
			};
			touch.onEnded += (f) => {
				fingerBuisy = false;
			};
			
		}
		
		#endregion
		
		#region Slider_LifeCycle
		protected void SetStretch (Unit capSize, Unit capOffset, AtlasSprite stretchSprite, Unit spriteCapSize)
		{
			
			this.texture = stretchSprite.texture;
			this.stretchCapSize = capSize;
			this.stretchCapPadding = capOffset;
			this.spriteCapSize = spriteCapSize;
			this.stretchSprite = stretchSprite;
			this.height = stretchSprite.height;
			material.SetTexture("_MainTex",texture);
			
		}
		
		protected void SetTics(Unit ticsOffset,AtlasSprite ticsSprite){
			ticksSprite = ticsSprite;
			this.ticsOffset = ticsOffset;
			
			// Ticks share the track's mesh and material, so they must come from the same texture.
			// Calling this before SetStretch fails this check.
			if(ticsSprite.texture!=this.texture){
				throw new Exception("Tics texture must be equal stretch texture");
			}
		}
		
		protected void SetRunner(Unit runnerOffset,AtlasSprite runenrSprite){
			runner.SetSprite(runenrSprite,SpriteSetMode.textureAndSize);
			runnerSprite = runenrSprite;
		}
		#endregion
		#region Slider_PublicInterface
		int _value;
		public int value {
			get {
				return _value;
			}
			// There is no range or equality check: every assignment repositions the runner, and
			// values outside 0..variantCount − 1 place it past the track ends.
			set {
				this._value = value;
				ValueChanged ();
			}
		}
		

		/// <summary>
		/// Places the runner so its centre lands on position _value along the track inset by
		/// capPadding. With width 200, padding 10, runner 20 and 3 ticks, step is 180 / 4 = 45, and
		/// value 2 gives left = 10 − 10 + 90 = 90, with its centre at 100. Being virtual,
		/// subclasses can extend the reaction to a change.
		/// </summary>
		public virtual void ValueChanged ()
		{
			Debug.Log ("Value " + _value);
			
			float capPadding = stretchCapPadding.value;
			if (stretchCapPadding.type == SUnit.screenHeight) {
				capPadding *= owner.screenHeight;
			}
			float uiWidth = runnerSprite.width.value;
			if (runnerSprite.width.type == SUnit.screenHeight) {
				uiWidth *= owner.screenHeight;
			}
			float runnersOffset = capPadding-uiWidth*0.5f;
			// ticsCount + 1 equals the number of gaps between positions whenever there are at
			// least 2 variants.
			float step = (v2Size.x - capPadding*2)/(ticsCount+1);
			runner.left = new Unit(runnersOffset+step*_value);
		}
		#endregion
		#region MeshBuilding
		/// <summary>
		/// Fills triangles and UVs once; only the vertices change afterwards. Every tick quad uses
		/// the same tick-sprite UVs.
		/// </summary>
		void PrepareMesh(){
			
			//Triangles
			sTris [0] = 4;
			sTris [1] = 0;
			sTris [2] = 1;
			
			sTris [3] = 4;
			sTris [4] = 1;
			sTris [5] = 5;
			
			sTris [6] = 5;
			sTris [7] = 1;
			sTris [8] = 2;
			
			sTris [9] = 5;
			sTris [10] = 2;
			sTris [11] = 6;
			
			sTris [12] = 6;
			sTris [13] = 2;
			sTris [14] = 3;
			
			sTris [15] = 6;
			sTris [16] = 3;
			sTris [17] = 7;
			int o = 8;
			int y = 18;
			for (int i = 0; i < ticsCount; i++) {
				int l = o+i*4;
				int l2= y+i*6;
				// Tick i uses vertices l..l+3 (left-top, right-top, left-bottom, right-bottom) and
				// indices from l2; for example, tick 1 uses vertices 12–15 and indices 24–29.
				sTris [l2 + 0] = l + 2;
				sTris [l2 + 1] = l + 0;
				sTris [l2 + 2] = l + 1;
				
				sTris [l2 + 3] = l + 2;
				sTris [l2 + 4] = l + 1;
				sTris [l2 + 5] = l + 3;
				
			}
			
			
			//Stretch
			float capSize = spriteCapSize.value;
			if (spriteCapSize.type == SUnit.px) {
				// A pixel cap size becomes a UV fraction of the texture width; other unit types
				// are used directly as UV values.
				capSize = capSize / texture.width;
			}
			Vector2 v2UVLT = new Vector2(stretchSprite.uv.left, stretchSprite.uv.top);
			Vector2 v2UVRB = new Vector2(stretchSprite.uv.right, stretchSprite.uv.bottom);
			sUV [0] = new Vector2(v2UVLT.x, v2UVLT.y);
			sUV [1] = new Vector2(v2UVLT.x + capSize, v2UVLT.y);
			sUV [2] = new Vector2(v2UVRB.x - capSize, v2UVLT.y);
			sUV [3] = new Vector2(v2UVRB.x, v2UVLT.y);
			
			sUV [4] = new Vector2(v2UVLT.x, v2UVRB.y);
			sUV [5] = new Vector2(v2UVLT.x + capSize, v2UVRB.y);
			sUV [6] = new Vector2(v2UVRB.x - capSize, v2UVRB.y);
			sUV [7] = new Vector2(v2UVRB.x, v2UVRB.y);
			
			
			//TICS
			int t = 8;
			for (int i = 0; i < ticsCount; i++) {
				int l = t+i*4;
				Vector2 v2UVLTR = new Vector2(ticksSprite.uv.left, ticksSprite.uv.top);
				Vector2 v2UVRBR = new Vector2(ticksSprite.uv.right, ticksSprite.uv.bottom);
				sUV [l + 0] = new Vector2(v2UVLTR.x, v2UVLTR.y);
				sUV [l + 1] = new Vector2(v2UVRBR.x, v2UVLTR.y);
				
				sUV [l + 2] = new Vector2(v2UVLTR.x, v2UVRBR.y);
				sUV [l + 3] = new Vector2(v2UVRBR.x, v2UVRBR.y);
				
				
			}
			
			Mesh mesh = this.cashedObject.mesh;
			
			mesh.vertices = sVertex;
			mesh.triangles = sTris;
			mesh.uv = sUV;
			
			meshInited = true;
		}
		
		#endregion
		
		#region OverrideMethods
		
		/// <summary>
		/// Rebuilds the track and tick vertices for the new size, and the first call also runs
		/// PrepareMesh. The runner is positioned separately, by ValueChanged.
		/// </summary>
		public override Element SetSize (Vector2 v2NS)
		{
			if (removed)return this;
			if (v2NS == v2Size)return this;
			
			base.SetSize (v2NS);
			
			//Stretch
			float capSize = stretchCapSize.value;
			if (stretchCapSize.type == SUnit.screenHeight) {
				capSize *= owner.screenHeight;
			}
			sVertex [0] = new Vector3 (0, 0);
			sVertex [1] = new Vector3 (capSize, 0);
			sVertex [2] = new Vector3 (v2NS.x - capSize, 0);
			sVertex [3] = new Vector3 (v2NS.x, 0);
			
			sVertex [4] = new Vector3 (0, v2NS.y);
			sVertex [5] = new Vector3 (capSize, v2NS.y);
			sVertex [6] = new Vector3 (v2NS.x - capSize, v2NS.y);
			sVertex [7] = new Vector3 (v2NS.x, v2NS.y);
			
			
			//Gen vertex for tics
			int o = 8;
			float capPadding = stretchCapPadding.value;
			if (stretchCapPadding.type == SUnit.screenHeight) {
				capPadding *= owner.screenHeight;
				
			}
			float uiWidth = ticksSprite.width.value;
			if (ticksSprite.width.type == SUnit.screenHeight) {
				uiWidth *= owner.screenHeight;
			}
			float uiHeight = ticksSprite.height.value;
			if (ticksSprite.height.type == SUnit.screenHeight) {
				uiHeight *= owner.screenHeight;
			}
			
			// Ticks are centred like the runner in ValueChanged, but use the tick sprite's width
			// and rounded coordinates. With padding 10 and a 6-wide tick this gives 7, so with
			// step 45, tick 0 starts at 52 and is centred on 55, the position of value 1.
			float runnersOffset = (float)Mathf.Round(capPadding-uiWidth*0.5f);
			float step = (v2NS.x - capPadding*2)/(ticsCount+1);
			float lOffset = ticsOffset.value;
			if (ticsOffset.type == SUnit.screenHeight) {
				lOffset *= owner.screenHeight;
			}
			uiWidth = (float)Mathf.Round(uiWidth);
			lOffset = (float)Mathf.Round(lOffset);
			float hSt = (float)Mathf.Round(uiHeight)+lOffset;
			Debug.Log("Left Step "+step);
			for (int i = 0; i < ticsCount; i++) {
				int l = o+i*4;
				// Tick i marks position i + 1; the first and last positions have no tick.
				float lStart = (float)Mathf.Round(runnersOffset+step*(i+1));
				Debug.Log("Offset"+lStart);
				sVertex [l + 0] = new Vector3 (lStart, lOffset);
				sVertex [l + 1] = new Vector3 (lStart+uiWidth, lOffset);
				sVertex [l + 2] = new Vector3 (lStart, hSt);
				sVertex [l + 3] = new Vector3 (lStart+uiWidth, hSt);
			}
			
			Mesh mesh = this.cashedObject.mesh;
			if(!meshInited)PrepareMesh();
			else mesh.vertices = sVertex;
			
			mesh.RecalculateBounds ();
			mesh.RecalculateNormals ();
			
			return this;
		}
		#endregion
	}
}
