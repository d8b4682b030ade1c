/*
 * Draws a horizontal slider as one dynamic mesh and turns horizontal drags into a value between
 * min and max. The mesh is a three-part stretched track (left cap, middle, right cap) plus a
 * runner quad. Vertex, UV and triangle buffers are static and shared by all instances; RebuildMesh
 * and PrepareMesh fill them just before assigning them to this instance's mesh. A subclass must
 * call SetStretch and SetRunner before the first SetSize or drag, because RebuildMesh and
 * PrepareMesh read the sprites, texture and owner these set. The position is stored normalised in
 * _current and mapped back to the min–max range only when onChange is raised.
 */
using System;
using UnityEngine;
namespace LanteTra.UI.Advanced
{
	public class FloatSlider: MeshRendererElement
	{
		bool meshInited;
		public Texture texture;
		float min;
		float max;
		/// <summary>
		/// Normalised position in 0..1, not the user-facing value.
		/// </summary>
		float _current;
		/// <summary>
		/// True while a touch is being tracked, so a second finger down is ignored until onEnded.
		/// </summary>
		bool fingerBuisy;
		
		#region DPosition
		Unit stretchCapSize;
		Unit stretchCapPadding;
		Unit spriteCapSize;
		
		AtlasSprite stretchSprite;
		#endregion
		
		//Runner
		AtlasSprite runnerSprite;
		Unit runnerOffset;
		
		#region PreparedMeshInfo
		
		
		/// <summary>
		/// Vertices 0–3 form the top edge and 4–7 the bottom edge of the track, at x = 0, cap,
		/// width − cap and width. Vertices 8–11 are the runner's left-top, right-top, left-bottom
		/// and right-bottom corners.
		/// </summary>
		static Vector3[] sVertex;
		static Vector2[] sUV;
		static int[] sTris;
		/// <summary>
		/// Triangle indices never change, so they are set once here. Each quad is two triangles
		/// sharing a diagonal; for example, the left cap uses 4,0,1 and 4,1,5.
		/// </summary>
		static FloatSlider (){
			//Perpare Data for mesh
			sVertex = new Vector3[12];
			sUV = new Vector2[12];
			sTris = new int[7*6];
			//left Cap
			sTris[0] = 4;
			sTris[1] = 0;
			sTris[2] = 1;
			
			sTris[3] = 4;
			sTris[4] = 1;
			sTris[5] = 5;
			//Middle
			sTris[6] = 5;
			sTris[7] = 1;
			sTris[8] = 2;
			
			sTris[9] = 5;
			sTris[10] = 2;
			sTris[11] = 6;
			//right Cap
			sTris[12] = 6;
			sTris[13] = 2;
			sTris[14] = 3;
			
			sTris[15] = 6;
			sTris[16] = 3;
			sTris[17] = 7;
			
			//Runner
			sTris[3*6] = 10;
			sTris[3*6+1] = 8;
			sTris[3*6+2] = 9;
			
			sTris[3*6+3] = 10;
			sTris[3*6+4] = 9;
			sTris[3*6+5] = 11;
			
			
			
			
		}
		#endregion
		
		#region Public_Cunstructor
		public FloatSlider (float min,float max,float current)
		{
			
			this.cashedObject.meshRenderer.sharedMaterial = material = Element.GetMaterial (Element.shaderNormal);
			this.cashedObject.mesh.MarkDynamic ();
			
			
			this.min = min;
			this.max = max;
			// Converts the start value to 0..1; with min 0, max 10 and current 5 it stores 0.5.
			// max must differ from min.
			this._current = (current - min)/(max-min);
			
			
			
			RenderMode_Reset ();
			// Passes the handler below to OnFingerDown. No mesh is built here; the first build
			// happens on SetSize or a drag.
			OnFingerDown (OnFingerDown);
		}
		#endregion
		
		#region Slider_Public_Interface
		public event Action <FloatSlider,float> onChange;
		#endregion
		#region Private_StlotManagerListeners
		void OnFingerDown (Element sender,Event evnt)
		{
			if(fingerBuisy) return;
			fingerBuisy = true;
			var touch = evnt.touchState;
			
			touch.onUpdate += (f) => {
				
				// Touch x relative to the element's left edge, as a fraction of its width, clamped
				// to 0..1. With the element at x 0 and 200 wide, a touch at 150 gives 0.75, and
				// onChange reports 7.5 for min 0 and max 10.
				float value = (f.position.x - v2Position.x)/v2Size.x;
				if(value<0)value = 0;
				if(value > 1)value = 1;
				// An unchanged position skips the rebuild and the event.
				if(value!=_current){
					_current = value;
					RebuildMesh();
					if(onChange !=null) onChange(this,min+(max-min)*_current);
				}
			};
			touch.onEnded += (f) => {
				fingerBuisy = false;
			};
			
		}
		
		#endregion
		
		#region MeshBuilding
		void PrepareMesh(){
			
			
			
			//Stretch
			float capSize = spriteCapSize.value;
			if (spriteCapSize.type == SUnit.px) {
				// A pixel cap size is turned into a UV fraction of the texture width; for example,
				// 8 px on a 256-wide texture gives 0.03125. Other unit types are used directly as
				// UV values.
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
			
			int t = 8;
			Vector2 v2UVLTR = new Vector2(runnerSprite.uv.left, runnerSprite.uv.top);
			Vector2 v2UVRBR = new Vector2(runnerSprite.uv.right, runnerSprite.uv.bottom);
			sUV [t] = new Vector2(v2UVLTR.x, v2UVLTR.y);
			sUV [t+1] = new Vector2(v2UVRBR.x, v2UVLTR.y);
			sUV [t+2] = new Vector2(v2UVLTR.x, v2UVRBR.y);
			sUV [t+3] = new Vector2(v2UVRBR.x, v2UVRBR.y);
			
			Mesh mesh = this.cashedObject.mesh;
			
			// Vertices are assigned before triangles so the indices refer to an existing vertex
			// array.
			mesh.vertices = sVertex;
			mesh.triangles = sTris;
			mesh.uv = sUV;
			
			meshInited = true;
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
		
		protected void SetRunner(Unit runnerOffset,AtlasSprite runnerSprite){
			this.runnerSprite = runnerSprite;
			this.runnerOffset = runnerOffset;
		}
		#endregion
		#region OverrideMethods
		/// <summary>
		/// Recomputes all twelve vertices from the current size and _current, multiplying
		/// screenHeight units by owner.screenHeight. The first call also assigns UVs and triangles
		/// through PrepareMesh; later calls replace only the vertices.
		/// </summary>
		void RebuildMesh(){
			//Update Stretch
			float capSize = stretchCapSize.value;
			if (stretchCapSize.type == SUnit.screenHeight) {
				capSize *= owner.screenHeight;
			}
			sVertex [0] = new Vector3 (0, 0);
			sVertex [1] = new Vector3 (capSize, 0);
			sVertex [2] = new Vector3 (v2Size.x - capSize, 0);
			sVertex [3] = new Vector3 (v2Size.x, 0);
			
			sVertex [4] = new Vector3 (0, v2Size.y);
			sVertex [5] = new Vector3 (capSize, v2Size.y);
			sVertex [6] = new Vector3 (v2Size.x - capSize, v2Size.y);
			sVertex [7] = new Vector3 (v2Size.x, v2Size.y);
			
			//Update Runner
			float capPadding = stretchCapPadding.value;
			if (stretchCapPadding.type == SUnit.screenHeight) {
				capPadding *= owner.screenHeight;
				
			}
			
			float uiWidth = runnerSprite.width.value;
			if (runnerSprite.width.type == SUnit.screenHeight) {
				uiWidth *= owner.screenHeight;
			}
			float uiHeight = runnerSprite.height.value;
			if (runnerSprite.height.type == SUnit.screenHeight) {
				uiHeight *= owner.screenHeight;
			}
			
			float innerWidth = v2Size.x - capPadding*2;
			
			// Centres the runner on the position within the track, which is inset by capPadding on
			// both sides. With width 200, padding 10, runner 20 and _current 0.5: inner width is
			// 180 and lRun is 90 − 10 + 10 = 90, so the runner spans 90..110 with its centre at
			// 100.
			float lRun = (float)Mathf.Round(innerWidth*_current-uiWidth*0.5f+capPadding);
			
			
			float lOffset = runnerOffset.value;
			if (runnerOffset.type == SUnit.screenHeight) {
				lOffset *= owner.screenHeight;
			}
			uiWidth = (float)Mathf.Round(uiWidth);
			lOffset = (float)Mathf.Round(lOffset);
			float hSt = (float)Mathf.Round(uiHeight)+lOffset;
			sVertex [8] = new Vector3 (lRun, lOffset);
			sVertex [9] = new Vector3 (lRun+uiWidth, lOffset);
			
			sVertex [10] = new Vector3 (lRun, hSt);
			sVertex [11] = new Vector3 (lRun+uiWidth, hSt);
			
			Mesh mesh = this.cashedObject.mesh;
			if(!meshInited)PrepareMesh();
			else mesh.vertices = sVertex;
			
			mesh.RecalculateBounds ();
			mesh.RecalculateNormals ();
		}
		
		public override Element SetSize (Vector2 v2NS)
		{
			if (removed)return this;
			// The same size means there is nothing to rebuild.
			if (v2NS == v2Size)return this;
			
			base.SetSize (v2NS);
			
			
			
			RebuildMesh();
			
			
			
			return this;
		}
		#endregion
	}
	
}
