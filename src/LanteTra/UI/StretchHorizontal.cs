/*
 * Draws a horizontally stretchable image as three quads: fixed-width left and right caps and a
 * middle that stretches to the element width. SetSize writes the eight corner positions and
 * SetTexture writes the matching UVs, both into static arrays shared by every instance, then
 * copies them into the element's mesh. Whichever of the two runs first also assigns the triangle
 * list through PrepareMesh.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public class StretchHorizontal : MeshRendererElement
	{
			/// <summary>
			/// Vertices 0–3 run left to right along y = 0 and 4–7 along the top edge, so indices i
			/// and i+4 form one column.
			/// </summary>
			static Vector3 []  sVertex;
			static Vector2 [] sUV;
			static int  [] sTris;
			
			static StretchHorizontal()
			{	
				sVertex = new Vector3[8];
				sUV = new Vector2[8];
				sTris = new int[6*6];

				// Each pair of triangles fills the gap between two columns: 0–1 is the left cap,
				// 1–2 the middle and 2–3 the right cap.
				sTris[0] = 4; sTris[1] = 0; sTris[2] = 1;
				sTris[3] = 4; sTris[4] = 1; sTris[5] = 5;
				
				sTris[6] = 5; sTris[7] = 1; sTris[8] = 2;
				sTris[9] = 5; sTris[10] = 2; sTris[11] = 6;
				
				sTris[12] = 6; sTris[13] = 2; sTris[14] = 3;
				sTris[15] = 6; sTris[16] = 3; sTris[17] = 7;
			}

			bool meshInited;
		
			public StretchHorizontal (Unit capSize)
			{
					cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
					RenderMode_Reset();
					this.capSize = capSize;
			}
			void PrepareMesh()
			{
					Mesh mesh = cashedObject.mesh;
					mesh.vertices = sVertex;
					mesh.triangles = sTris;
					mesh.uv = sUV;
					
					meshInited = true;
			}
			
			public StretchHorizontal MakeDynamic()
			{
					cashedObject.mesh.MarkDynamic();
					
					return this;
			}
	
			public 	Texture texture;
			Unit capSize;
				
			public override Element SetSize (Vector2 v2NS)
			{
					if (removed) return this;

					if ( v2NS == v2Size) return this;
					
					base.SetSize (v2NS);
					
					// Cap width in element units. A screenHeight cap is a fraction of the owner's
					// screen height: 0.02 on a 1000-high screen gives 20, so a 200-wide element
					// gets columns at 0, 20, 180 and 200.
					float x = capSize.value;
					if ( capSize.type == SUnit.screenHeight )
							x *= owner.screenHeight;
	
					sVertex[0] = new Vector3( 0, 0 );
					sVertex[1] = new Vector3( x, 0 );
					sVertex[2] = new Vector3( v2NS.x-x, 0 );
					sVertex[3] = new Vector3( v2NS.x, 0 );
					
					sVertex[4] = new Vector3( 0, v2NS.y );
					sVertex[5] = new Vector3( x, v2NS.y );
					sVertex[6] = new Vector3( v2NS.x-x, v2NS.y );
					sVertex[7] = new Vector3( v2NS.x, v2NS.y );
					
					Mesh mesh = cashedObject.mesh;
					
					// Mesh.vertices copies the array, so another instance can overwrite the shared
					// sVertex afterwards.
					if (!meshInited )
							PrepareMesh();
					else
							mesh.vertices = sVertex;
					
					mesh.RecalculateBounds();
					mesh.RecalculateNormals();
						
					return this;
			}
		
			public StretchHorizontal SetSprite(AtlasSprite sprite, Unit cap)
			{
					height = sprite.height;
					SetTexture(sprite.texture, sprite.uv, cap);
					return this;
			}
		
			public StretchHorizontal SetTexture(Texture pTex, StyleRect rect, Unit cap)
			{
					return SetTexture(pTex, new Vector2(rect.left, rect.top), new Vector2(rect.right, rect.bottom), rect.unitType, cap);
			}
			
			public StretchHorizontal SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit, Unit cap)
			{
					if (pTex != null)
							material.SetTexture("_MainTex", pTex);
					else
					{
							// Without a new texture, the material's current one is reused. In
							// pixel units nothing can be converted without it, so the call stops.
							pTex = material.GetTexture("_MainTex") as Texture2D;
							if ( pTex == null && unit == SUnit.pixel )
									return this;
					}
					texture = pTex;
					
					float x = cap.value;
					// A pixel cap becomes a UV width relative to the texture width, e.g. 16 px on
					// a 256-wide texture gives 0.0625.
					if ( cap.type == SUnit.pixel )
							x /= pTex.width;

					if ( unit == SUnit.pixel )
					{
							// Pixel rects count y from the top and UVs from the bottom, so y is
							// flipped: on a 128-high texture, y = 0 becomes v = 1.
							v2P0 = new Vector2( v2P0.x / pTex.width, (pTex.height - v2P0.y) / pTex.height );
							v2P1 = new Vector2( v2P1.x / pTex.width, (pTex.height - v2P1.y) / pTex.height );
							unit = SUnit.uv;
					}
			
					switch (unit) 
					{
							
								case SUnit.uv:					
									sUV[0] = new Vector2( v2P0.x, v2P0.y );
									sUV[1] = new Vector2( v2P0.x+x, v2P0.y );
									sUV[2] = new Vector2( v2P1.x-x, v2P0.y );
									sUV[3] = new Vector2( v2P1.x, v2P0.y );
									
									sUV[4] = new Vector2( v2P0.x, v2P1.y );
									sUV[5] = new Vector2( v2P0.x+x, v2P1.y );
									sUV[6] = new Vector2( v2P1.x-x, v2P1.y );
									sUV[7] = new Vector2( v2P1.x, v2P1.y );		break;
					}
					
					Mesh mesh = cashedObject.mesh;
					if (!meshInited )
							PrepareMesh();
					else
							mesh.uv = sUV;

					return this;
			}
	}

}
