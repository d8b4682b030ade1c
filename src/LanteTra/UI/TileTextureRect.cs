/*
 * Fills the element with a texture region repeated as a grid of tiles, one quad per tile. The
 * first row and column are cropped to the tile offset, and the last ones to the leftover width or
 * height. SetTexture stores the region, unit, tile size and offset in lastP0, lastP1, lastUnit,
 * _v2TileSize and _v2TileOffset, calls SetMesh to rebuild the quads for the current size, then
 * writes UVs for every quad. SetSize, tileOnTexOffset and v2TileOffset replay SetTexture with a
 * null texture, so the material's current texture is reused. Nothing is built while the width or
 * height is 0.
 */
using UnityEngine;

namespace LanteTra.UI
{
		public class TileTextureRect : MeshRendererElement
		{					
				Vector2 _pivot = Vector2.zero;
				public Vector2 pivot{
						get{ return _pivot; }
						// SetMesh subtracts the pivot from every vertex, which moves the grid's
						// origin.
						set{ _pivot = value; bNeedRebuild = true; }
				}
		
				Vector2 lastP0;
				Vector2 lastP1;
				SUnit lastUnit;
				public Texture txr;
				Vector2 _v2TileSize;
				Vector2 _v2TileOffset;
				float _angle;
				public float angle{
						get{ return _angle; }
						set{ _angle = value; bNeedRebuild = true; }
				}
				public TileTextureRect SetPivot(Vector2 np){
						pivot = np;
						return this;
				}
				/// <summary>
				/// Moves the source region while keeping its size: region (0,0)-(32,32) set to
				/// (64,0) becomes (64,0)-(96,32).
				/// </summary>
				public Vector2 tileOnTexOffset{
						get{ return lastP0; }
						set{ 
								SetTexture(null, 
								           value,   tileOnTexSize + value,
								           lastUnit,
								           _v2TileSize,
								           _v2TileOffset
								           );
						}
				}
				public Vector2 tileOnTexSize{
						get{ return lastP1 - lastP0; }
				}
			
				public override bool is3d
				{
						get{return _is3d;}
						set
						{_is3d = true;
								material.shader = shaderNormal; gameObject.layer = 1; }
				}
			
				public TileTextureRect ()
				{
						// Starts as one empty quad with full 0..1 UVs; the real grid replaces it
						// on the first SetTexture with a non-zero size.
						cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
						Mesh mesh = cashedObject.mesh;
						
						int []tris = new int[6*4];
						tris[0] = 0; tris[1] = 1; tris[2] = 2;  tris[3] = 0; tris[4] = 2; tris[5] = 3;
			
						Vector2 [] uvs = new Vector2[4];
						uvs[0] = new Vector2(0, 0);
						uvs[1] = new Vector2(1, 0);
						uvs[2] = new Vector2(1, 1);
						uvs[3] = new Vector2(0, 1);
						mesh.vertices = new Vector3[4];
						mesh.triangles = tris;
						mesh.uv = uvs;
					
						mesh.RecalculateBounds();
						mesh.RecalculateNormals();
						
						RenderMode_Reset();
				}

				public TileTextureRect SetTexture (Texture pTex)
				{
						// Uses the whole texture as the tile, given as pixel corners 0..width-1
						// and 0..height-1.
						SetTexture(pTex, new Vector2(0,0), new Vector2(pTex.width-1, pTex.height-1), SUnit.pixel, _v2TileSize, _v2TileOffset);
						return this;
				}
		
				public TileTextureRect SetTexture(Texture pTex, StyleRect rect)
				{
						SetTexture(pTex, new Vector2(rect.left, rect.top), new Vector2(rect.right, rect.bottom), rect.unitType, _v2TileSize, _v2TileOffset);
						return this;
				}
				
				void SetMesh(Vector2 v2TileSize, Vector2 v2TileOffset_l)
				{
						// A zero tile dimension falls back to 50x50, which is also stored in
						// _v2TileSize.
						if ( v2TileSize.x == 0 || v2TileSize.y == 0)
								v2TileSize = new Vector2(50,50);
						
						_v2TileOffset = v2TileOffset_l;
						_v2TileSize = v2TileSize;
						
						v2TileOffset_l.x %= v2TileSize.x;
						v2TileOffset_l.y %= v2TileSize.y;
			
						// Tile counts are the full tiles after the offset, plus one cropped tile
						// for a non-zero offset and one for a remainder. Width 120, tile 50 and
						// offset 10 give 110/50 = 2 full tiles with remainder 10, so there are 4
						// columns of widths 10, 50, 50 and 10.
						_modX = (v2Size.x - v2TileOffset_l.x) % v2TileSize.x;
					
						_modY = (v2Size.y - v2TileOffset_l.y) % v2TileSize.y;

						int cor_countTileX = (int)((v2Size.x - v2TileOffset_l.x) / v2TileSize.x);
						int cor_countTileY = (int)((v2Size.y - v2TileOffset_l.y) / v2TileSize.y);
						
						countTileX = cor_countTileX;
						countTileY = cor_countTileY;
						
						if ( v2TileOffset_l.x != 0 ) countTileX++;
						if ( v2TileOffset_l.y != 0 ) countTileY++;
						if ( _modX != 0) countTileX++;
						if ( _modY != 0 ) countTileY++;

					
						int verticesCount = countTileX * countTileY * 4;
						Vector3 [] vertices = new Vector3[ verticesCount ];
						int trisCount = countTileX * countTileY * 2;

						float cx = 0, cy = 0,   lx = 0, ly = 0;
					
						int id = 0;

						// Quads are laid out row by row with x changing fastest, so the quad for
						// column x and row y starts at vertex (y*countTileX + x)*4. SetTexture
						// relies on this order.
						for (int y = 0; y < countTileY; y++)
						{
								cx = 0;
								if ( y == 0 && v2TileOffset_l.y != 0 )
										ly = v2TileOffset_l.y;
								else if ( y == countTileY - 1 && _modY != 0 )
										ly +=  _modY;
								else 
										ly +=  v2TileSize.y;

								lx = 0;
								for (int x = 0; x < countTileX; x++)
								{
										if ( x == 0 && v2TileOffset_l.x != 0 )
												lx = v2TileOffset_l.x;
										else if ( x == countTileX - 1 && _modX != 0 )
												lx +=  _modX;
										else 
												lx +=  v2TileSize.x;

										// Corner order per quad is (cx,cy), (lx,cy), (lx,ly),
										// (cx,ly). The two triangles below and the four UV slots
										// in SetTexture follow the same order.
										vertices[id++] = new Vector3(cx, cy);
										vertices[id++] = new Vector3(lx, cy);
										vertices[id++] = new Vector3(lx, ly);
										vertices[id++] = new Vector3(cx, ly);
										
									cx = lx;
								}

								cy = ly;
						}

						int [] triangles = new int[ trisCount * 3 ];
						int v = 0;

						// Even entries are the first triangle of a quad (v, v+1, v+2) and odd ones
						// the second (v, v+2, v+3); after the second, v moves on to the next quad.
						for (int tris = 0; tris < trisCount; tris++)
						{
								if (tris % 2 == 0)
								{
										triangles[ tris * 3 ] = v;
										triangles[ tris * 3+1] = v+1;
										triangles[ tris * 3+2] = v+2;
								}
								else
								{
										triangles[ tris * 3 ] = v;
										triangles[ tris * 3+1] = v+2;
										triangles[ tris * 3+2] = v+3;
										v+=4;
								}
						}
						
						if ( _pivot.x != 0 || _pivot.y != 0) {
								for ( int i = 0; i < verticesCount; i++ ) {
										vertices [i].x -= _pivot.x;
										vertices [i].y -= _pivot.y;
								}
						}
		
						{
								Vector2 v2;
								for ( int i = 0; i < verticesCount; i++)
								{
										v2 = new Vector2(vertices[i].x, vertices[i].y);
										vertices[i] = v2;
								}
						}
						Mesh mesh = cashedObject.mesh;
						
						// Clearing first drops the old triangles, which may index past the new
						// vertex count.
						mesh.Clear();
						
						mesh.vertices = vertices;
						mesh.triangles = triangles;
						
						mesh.RecalculateBounds();
						mesh.RecalculateNormals();
				}
			
				
			
				public TileTextureRect SetTexture(Texture pTex, StyleRect trect, Vector2 v2TileSize, Vector2 v2TileOffset = default(Vector2))
				{
						return SetTexture(pTex, trect.topLeft, trect.bottomRight, trect.unitType, v2TileSize, v2TileOffset);
				}
			
				public Vector2 v2TileOffset
				{
						get {return _v2TileOffset;}
						set
						{
								SetTexture(null, 
								                 lastP0,   lastP1,
								                 lastUnit,
								                 _v2TileSize,
								                 value
								                 );
						}
				}
				float _modX;
				float _modY;
				int countTileX;
				int countTileY;
				public TileTextureRect SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit, Vector2 v2TileSize, Vector2 v2TileOffset)
				{
						lastP0 = v2P0;
						lastP1 = v2P1;
						lastUnit= unit;
						// The offset is reduced modulo the tile size so it stays under one tile:
						// 60 on a 50 tile becomes 10.
						_v2TileOffset.x = v2TileSize.x != 0 ? v2TileOffset.x % v2TileSize.x : v2TileOffset.x;
						_v2TileOffset.y = v2TileSize.y != 0 ? v2TileOffset.y % v2TileSize.y : v2TileOffset.y;
						_v2TileSize = v2TileSize;
				
						if (pTex != null)
								material.SetTexture("_MainTex", pTex);
						else
						{
								pTex = material.GetTexture("_MainTex") as Texture2D;
								if ( pTex == null && unit == SUnit.pixel )
										return this;
						}
						txr = pTex;

						// SetMesh must run before the UVs are filled, because the UV array is
						// sized from the new vertex count and uses countTileX, countTileY, _modX
						// and _modY.
						if ( v2Size.x == 0 || v2Size.y == 0) return this;
						SetMesh(_v2TileSize, _v2TileOffset);

						// vecUVs holds the region corners in the same order as a quad's vertices
						// and is used for every full tile.
						Vector2 [] vecUVs= new Vector2[4];
						
						switch (unit) 
						{
								case SUnit.pixel: 
									// Pixel corners become UVs with y flipped, since pixel y
									// counts from the top: y = 0 on a 64-high texture gives v = 1.
									v2P0.x /= pTex.width;
									v2P0.y = (pTex.height-v2P0.y)/pTex.height;
									
									v2P1.x /= pTex.width;
									v2P1.y = (pTex.height-v2P1.y)/pTex.height;
									
									vecUVs[0] = v2P0;
									vecUVs[1] = new Vector2( v2P1.x, v2P0.y );
									vecUVs[2] = v2P1;
									vecUVs[3] = new Vector2( v2P0.x, v2P1.y );
									break;
									
								case SUnit.uv:					
									vecUVs[0] = v2P0;
									vecUVs[1] = new Vector2( v2P1.x, v2P0.y );
									vecUVs[2] = v2P1;
									vecUVs[3] = new Vector2( v2P0.x, v2P1.y );	break;
									
								default: Debug.Log("invalid texture coordinate type for gui #"+iUID); return this;
						}
						
						Mesh mesh =  cashedObject.mesh;
						Vector2 [] uvs = new Vector2[mesh.vertexCount];

						// c and e are the tile size divided by the offset or the remainder, and
						// dividing the region span by them picks the fraction a cropped tile
						// shows. Tile 50 with offset 10 gives c_x = 5, so the first column shows
						// the last fifth of the region and continues into the next column, which
						// starts at the region's left edge. A remainder of 10 gives e_x = 5, so
						// the last column shows the first fifth.
						float c_x = 1;
						float c_y = 1;
						if ( _v2TileOffset.x != 0 )
								c_x = _v2TileSize.x / _v2TileOffset.x;
						if ( _v2TileOffset.y != 0 )
								c_y = _v2TileSize.y / _v2TileOffset.y;
				
						float e_x = 1;
						float e_y = 1;
						if ( _modX != 0 )
								e_x = _v2TileSize.x / _modX;
						if ( _modY != 0 )
								e_y = _v2TileSize.y / _modY;
				
						Vector2 [] strechVERTEX = new Vector2[4];
						// strechVERTEX holds the UVs of the first quad, cropped by the offset on
						// both axes; strechHORIZONT holds those of the last quad, cropped by the
						// remainder.
						strechVERTEX[0] = new Vector2( vecUVs[1].x - (vecUVs[1].x - vecUVs[0].x)/c_x, vecUVs[3].y + (vecUVs[0].y - vecUVs[3].y)/c_y);
						strechVERTEX[1] = new Vector2( vecUVs[1].x, 							    vecUVs[3].y + (vecUVs[0].y - vecUVs[3].y)/c_y);
						strechVERTEX[2] = new Vector2( vecUVs[2].x, 							    vecUVs[2].y);
						strechVERTEX[3] = new Vector2( vecUVs[1].x - (vecUVs[1].x - vecUVs[0].x)/c_x, vecUVs[3].y);
				
						Vector2 [] strechHORIZONT = new Vector2[4];
						strechHORIZONT[0] = new Vector2( vecUVs[0].x, 							   vecUVs[0].y );
						strechHORIZONT[1] = new Vector2( vecUVs[0].x + (vecUVs[2].x - vecUVs[0].x)/e_x, vecUVs[1].y );
						strechHORIZONT[2] = new Vector2( vecUVs[0].x + (vecUVs[2].x - vecUVs[0].x)/e_x,  vecUVs[0].y - (vecUVs[0].y - vecUVs[3].y)/e_y );
						strechHORIZONT[3] = new Vector2( vecUVs[3].x, 							   vecUVs[0].y - (vecUVs[0].y - vecUVs[3].y)/e_y );
				
						uvs[0] = strechVERTEX[0];
						uvs[1] = strechVERTEX[1];
						uvs[2] = strechVERTEX[2];
						uvs[3] = strechVERTEX[3];
				
						int id = 0;
				
						// Last quad of the first row: cropped by the remainder on x and by the
						// offset on y.
						if ( countTileX > 1 )
						{	id = (countTileX - 1) * 4;
								uvs[id++] = new Vector2( vecUVs[0].x, strechVERTEX[0].y);
								uvs[id++] = new Vector2( strechHORIZONT[1].x,	     strechVERTEX[1].y);
								uvs[id++] = new Vector2( strechHORIZONT[2].x,	     vecUVs[2].y);
								uvs[id++] = vecUVs[3];
						}
				
						// First quad of the last row: cropped by the offset on x and by the
						// remainder on y.
						if ( countTileY > 1 )
						{	id = countTileX*(countTileY-1) * 4;
								uvs[id++] = new Vector2( strechVERTEX[0].x, vecUVs[0].y);
								uvs[id++] = vecUVs[1];
								uvs[id++] = new Vector2( vecUVs[2].x,		 strechHORIZONT[2].y);
								uvs[id++] = new Vector2( strechVERTEX[3].x,		 strechHORIZONT[3].y);
						}
				
						if ( countTileX > 1 && countTileY > 1 )
						{
								int ii  = countTileX * countTileY - 1;
								uvs[ii*4]   = strechHORIZONT[0];
								uvs[ii*4+1] = strechHORIZONT[1];
								uvs[ii*4+2] = strechHORIZONT[2];
								uvs[ii*4+3] = strechHORIZONT[3];
						}
				
						// The remaining loops fill, in turn, the middle of the first row, the
						// middle rows of the first and last columns, the interior with the full
						// region, and the middle of the last row.
						for (int i = 1; i < countTileX-1; i++)
						{
								uvs[ i*4 ] = new Vector2( vecUVs[0].x, strechVERTEX[0].y );
								uvs[ i*4+1] = new Vector2( vecUVs[1].x, strechVERTEX[1].y );
						
								uvs[ i*4+2 ] = vecUVs[2];
								uvs[ i*4+3 ] = vecUVs[3];
						}
				
						for (int i = 1; i < countTileY-1; i++)
						{
								id = countTileX*i * 4;
								uvs[id++] = new Vector2( strechVERTEX[0].x, vecUVs[0].y );
								uvs[id++] = vecUVs[1];
								uvs[id++] = vecUVs[2];
								uvs[id++] = new Vector2( strechVERTEX[3].x, vecUVs[3].y );
						}
				
						for (int i = 1; i < countTileY-1; i++)
						{
								id = (countTileX * i + countTileX - 1)*4;
								uvs[id++] = vecUVs[0];
								uvs[id++] = new Vector2(strechHORIZONT[1].x, vecUVs[1].y);
								uvs[id++] = new Vector2(strechHORIZONT[2].x, vecUVs[2].y);
								uvs[id++] = vecUVs[3];
						}
				
						for (int i = 1; i < countTileY-1; i++)
						{
								id = i*countTileX*4 + 4;
								for ( int j = 1; j < countTileX-1; j++)
								{
										uvs[id++] = vecUVs[0];
										uvs[id++] = vecUVs[1];
										uvs[id++] = vecUVs[2];
										uvs[id++] = vecUVs[3];
								}
						}
				
						id = countTileX * (countTileY - 1) * 4 + 4;
						for (int i = 1; i < countTileX-1; i++)
						{
								uvs[id++] = vecUVs[0];
								uvs[id++] = vecUVs[1];
								uvs[id++] = new Vector2( vecUVs[2].x, strechHORIZONT[2].y );
								uvs[id++] = new Vector2( vecUVs[3].x, strechHORIZONT[3].y );
						}
				
						mesh.uv = uvs;

						return this;
				}
			
				public override void Update ()
				{
						base.Update ();
				}
			
				public override Element SetSize(Vector2 v2NS)
				{
						if ( v2NS == v2Size) return this;
						if( removed ) return this;
						base.SetSize (v2NS);
					// v2Size is stored before the replay, so SetMesh and the UV pass use the new
					// size.
					v2Size = v2NS;
						SetTexture(null, 
						           lastP0,   lastP1,
						           lastUnit,
						           _v2TileSize,
						           _v2TileOffset
						           );
						return this;
				}
		}
}
