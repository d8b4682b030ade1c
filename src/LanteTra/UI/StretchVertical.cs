/*
 * Draws a vertical strip as one mesh of three bands (eight vertices in four rows), so the top and
 * bottom caps keep a fixed height while the middle band stretches. SetSize writes the row
 * positions and SetTexture writes the matching texture rows. Whichever of them runs first calls
 * PrepareMesh, which gives the mesh its vertices, triangles and UVs together. The three arrays are
 * static and shared by every instance, and each call rewrites them before assigning them.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public class StretchVertical : MeshRendererElement
	{
			static Vector3 []  sVertex;
			static Vector2 [] sUV;
			static int  [] sTris;

			static StretchVertical()
			{
				sVertex = new Vector3[8];
				sUV = new Vector2[8];
				sTris = new int[6*3];

				// Vertices come in row pairs (0,1), (2,3), (4,5) and (6,7), left then right, and
				// each band is two triangles spanning two adjacent rows.
				sTris[0] = 2; sTris[1] = 0; sTris[2] = 1;
				sTris[3] = 2; sTris[4] = 1; sTris[5] = 3;

				sTris[6] = 4; sTris[7] = 2; sTris[8] = 3;
				sTris[9] = 4; sTris[10] = 3; sTris[11] = 5;

				sTris[12] = 6; sTris[13] = 4; sTris[14] = 5;
				sTris[15] = 6; sTris[16] = 5; sTris[17] = 7;
			}

			bool meshInited;

			public StretchVertical (Unit capSize)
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

			public 	Texture texture;
			Unit capSize;

			public override Element SetSize (Vector2 v2NS)
			{
					if (removed) return this;

					if ( v2NS == v2Size) return this;

					base.SetSize (v2NS);

					// Cap height in mesh units: a screenHeight cap is a fraction of
					// owner.screenHeight, so 0.05 at a screen height of 800 gives 40, and any
					// other type is used as is; with height 300 the rows then sit at 0, 40, 260
					// and 300.
					float y = capSize.value;
					if ( capSize.type == SUnit.screenHeight )
							y *= owner.screenHeight;

					sVertex[0] = new Vector3( 0, 0 );
					sVertex[1] = new Vector3( v2NS.x, 0 );
					sVertex[2] = new Vector3( 0, y );
					sVertex[3] = new Vector3( v2NS.x, y );
					sVertex[4] = new Vector3( 0, v2NS.y-y );
					sVertex[5] = new Vector3( v2NS.x, v2NS.y-y );
					sVertex[6] = new Vector3( 0, v2NS.y );
					sVertex[7] = new Vector3( v2NS.x, v2NS.y );

					Mesh mesh = cashedObject.mesh;

					if (!meshInited )
							PrepareMesh();
					else
							mesh.vertices = sVertex;

					mesh.RecalculateBounds();
					return this;
			}

			public StretchVertical SetSprite(AtlasSprite sprite, Unit cap)
			{
					width = sprite.width;
					SetTexture(sprite.texture, sprite.uv, cap);
					return this;
			}

			public StretchVertical SetTexture(Texture pTex, StyleRect rect, Unit cap)
			{
					if (pTex != null)
							material.SetTexture("_MainTex", pTex);
					else
					{
							// With no new texture, the material's current one is used; with
							// neither, the UVs are left untouched.
							pTex = material.GetTexture("_MainTex");
							if ( pTex == null )
									return this;
					}
					texture = pTex;

					// A pixel cap becomes a fraction of the texture height, so 16 on a 256-high
					// texture gives 0.0625.
					float y = cap.value;
					if ( cap.type == SUnit.pixel )
							y /= pTex.height;

					if ( rect.unitType == SUnit.pixel )
							rect = new StyleRect( rect.left / pTex.width, (pTex.height - rect.top) / pTex.height, rect.right / pTex.width, (pTex.height - rect.bottom) / pTex.height, SUnit.uv );

					sUV[0] = new Vector2( rect.left, rect.top );
					sUV[1] = new Vector2( rect.right, rect.top );
					sUV[2] = new Vector2( rect.left, rect.top-y );
					sUV[3] = new Vector2( rect.right, rect.top-y );
					sUV[4] = new Vector2( rect.left, rect.bottom+y );
					sUV[5] = new Vector2( rect.right, rect.bottom+y );
					sUV[6] = new Vector2( rect.left, rect.bottom );
					sUV[7] = new Vector2( rect.right, rect.bottom );

					Mesh mesh = cashedObject.mesh;
					if (!meshInited )
							PrepareMesh();
					else
							mesh.uv = sUV;

					return this;
			}
	}

}
