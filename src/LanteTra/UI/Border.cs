/*
 * Nine-slice frame mesh: a 4x4 vertex grid whose inner rows and columns sit one border width in
 * from each edge, so the corners keep their size while the edges stretch. SetSize rebuilds the
 * vertex positions, and SetTexture maps the grid onto a texture region. Both fill static scratch
 * arrays shared by all instances and then assign them to this instance's mesh. The triangle list
 * is fixed and built once, statically.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public class Border : MeshRendererElement
	{
		static Vector3[] sVertex;

		static Vector2[] sUV;

		static int[] sTris;

		/// <summary>
		/// Vertices are indexed row by row, 0-3 on the first row through 12-15 on the last. The 16
		/// triangles form eight quads: three across the top, the left and right middle sides, and
		/// three across the bottom. The centre quad 5-6-10-9 is left out, so the frame is hollow.
		/// </summary>
		static Border()
		{
			sVertex = new Vector3[16];
			sUV = new Vector2[16];
			sTris = new int[6*8];

			sTris[0] = 4;
			sTris[1] = 0;
			sTris[2] = 1;
			
			sTris[3] = 4;
			sTris[4] = 1;
			sTris[5] = 5;
			
			sTris[6] = 5;
			sTris[7] = 1; 
			sTris[8] = 2;

			sTris[9] = 5;
			sTris[10] = 2;
			sTris[11] = 6;
			
			sTris[12] = 6;
			sTris[13] = 2;
			sTris[14] = 3;
			
			sTris[15] = 6;
			sTris[16] = 3;
			sTris[17] = 7;

			sTris[18] = 8;
			sTris[19] = 4; 
			sTris[20] = 5;

			sTris[21] = 8;
			sTris[22] = 5;
			sTris[23] = 9;
			
			sTris[24] = 10;
			sTris[25] = 6;
			sTris[26] = 7;
			
			sTris[27] = 10;
			sTris[28] = 7;
			sTris[29] = 11;

			sTris[30] = 12;
			sTris[31] = 8; 
			sTris[32] = 9;
			
			sTris[33] = 12;
			sTris[34] = 9;
			sTris[35] = 13;

			sTris[36] = 13;
			sTris[37] = 9;
			sTris[38] = 10;
			
			sTris[39] = 13;
			sTris[40] = 10;
			sTris[41] = 14;
			
			sTris[42] = 14;
			sTris[43] = 10;
			sTris[44] = 11;
			
			sTris[45] = 14;
			sTris[46] = 11;
			sTris[47] = 15;
		}

		public Texture texture;

		private Unit borderSize;

		public Border (Unit borderSize)
		{
			cashedObject.meshRenderer.sharedMaterial =  
				material = GetMaterial(shaderNormal);
			
			RenderMode_Reset();

			this.borderSize = borderSize;
		}

		bool meshInited = false;

		/// <summary>
		/// Vertices are assigned before triangles because the triangle indices must refer to
		/// existing vertices; this runs once per instance.
		/// </summary>
		void PrepareMesh()
		{
			Mesh mesh = cashedObject.mesh;

			mesh.vertices = sVertex;
			mesh.triangles = sTris;
			mesh.uv = sUV;

			meshInited = true;
		}

		public Border MakeDynamic()
		{
			cashedObject.mesh.MarkDynamic();

			return this;
		}

		public Border SetSprite(AtlasSprite sprite, Unit width)
		{
			SetTexture(sprite.texture, sprite.uv, width);

			return this;
		}

		public Border SetTexture(Texture pTex, StyleRect rect, Unit width)
		{
			return SetTexture(pTex, 
			                  new Vector2(rect.left, rect.top), 
			                  new Vector2(rect.right, rect.bottom),
			                  rect.unitType, width);
		}

		public Border SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit, Unit width)
		{
			// A null texture falls back to the one already on the material; if there is none and
			// the coordinates are in pixels, nothing can be sized, so the call returns early.
			if (pTex != null)
				material.SetTexture("_MainTex", pTex);
			else
			{
				pTex = material.GetTexture("_MainTex") as Texture2D;
				if (pTex == null && unit == SUnit.pixel)
					return this; // apply texture is null for destantion sizes;
			}


			this.texture = pTex;

			// Converts the border width to texture space: a width of 16 pixels on a 64-pixel
			// texture becomes 0.25.
			Vector2 v2CuttSize = new Vector2(width.value,  width.value);

			if (width.type == SUnit.pixel )
			{
				v2CuttSize.x /= pTex.width;
				v2CuttSize.y /= pTex.height;
			}

			// Only uv coordinates rebuild the grid. Rows run from v2P0.y down to v2P1.y, inset by
			// the cut size: for P0 (0,1), P1 (1,0) and a cut of 0.25, the columns are 0, 0.25,
			// 0.75 and 1, and the rows are 1, 0.75, 0.25 and 0.
			if (unit == SUnit.uv)
			{
				sUV[0] = new Vector2(v2P0.x, v2P0.y);
				sUV[1] = new Vector2(v2P0.x + v2CuttSize.x, v2P0.y);
				sUV[2] = new Vector2(v2P1.x - v2CuttSize.x, v2P0.y);
				sUV[3] = new Vector2(v2P1.x, v2P0.y);

				sUV[4] = new Vector2(v2P0.x, v2P0.y - v2CuttSize.y);
				sUV[5] = new Vector2(v2P0.x + v2CuttSize.x, v2P0.y - v2CuttSize.y);
				sUV[6] = new Vector2(v2P1.x - v2CuttSize.x, v2P0.y - v2CuttSize.y);
				sUV[7] = new Vector2(v2P1.x, v2P0.y - v2CuttSize.y);

				sUV[8] = new Vector2(v2P0.x, v2P1.y + v2CuttSize.y);
				sUV[9] = new Vector2(v2P0.x + v2CuttSize.x, v2P1.y + v2CuttSize.y);
				sUV[10] = new Vector2(v2P1.x - v2CuttSize.x, v2P1.y + v2CuttSize.y);
				sUV[11] = new Vector2(v2P1.x, v2P1.y + v2CuttSize.y);

				sUV[12] = new Vector2(v2P0.x, v2P1.y);
				sUV[13] = new Vector2(v2P0.x + v2CuttSize.x, v2P1.y);
				sUV[14] = new Vector2(v2P1.x - v2CuttSize.x, v2P1.y);
				sUV[15] = new Vector2(v2P1.x, v2P1.y);
			}

			if (!meshInited)
				PrepareMesh();

			cashedObject.mesh.uv = sUV;

			return this;
		}

		public override Element SetSize(Vector2 v2NS)
		{
			if (removed)
				return this;

			// An unchanged size skips the rebuild.
			if (v2NS == v2Size)
				return this;

			base.SetSize(v2NS);
			
			float border = borderSize.value;
			// A screenHeight border is a fraction of the screen height: 0.02 on a screen 1080
			// pixels high gives 21.6 pixels.
			if (borderSize.type == SUnit.screenHeight)
				border *= owner.screenHeight;
			
			sVertex[0] = new Vector3(0, 0);
			
			sVertex[1] = new Vector3(border, 0);
			sVertex[2] = new Vector3(v2NS.x - border, 0);
			sVertex[3] = new Vector3(v2NS.x, 0);
			
			sVertex[4] = new Vector3(0, border);			
			sVertex[5] = new Vector3(border, border);
			sVertex[6] = new Vector3(v2NS.x - border, border);
			sVertex[7] = new Vector3(v2NS.x, border);
			
			sVertex[8] = new Vector3(0, v2NS.y - border);			
			sVertex[9] = new Vector3(border, v2NS.y - border);
			sVertex[10] = new Vector3(v2NS.x - border, v2NS.y - border);
			sVertex[11] = new Vector3(v2NS.x, v2NS.y - border);
			
			sVertex[12] = new Vector3(0, v2NS.y);			
			sVertex[13] = new Vector3(border, v2NS.y);
			sVertex[14] = new Vector3(v2NS.x - border, v2NS.y);
			sVertex[15] = new Vector3(v2NS.x, v2NS.y);

			if (!meshInited)
				PrepareMesh();
			
			Mesh mesh = cashedObject.mesh;
			mesh.vertices = sVertex;
			// Bounds are recomputed so that culling uses the resized mesh.
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();

			return this;
		}
	}
}
