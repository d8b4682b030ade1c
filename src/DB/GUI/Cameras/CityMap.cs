/*
 * Map camera that rests at one of three fixed anchors and can lean toward a neighbouring one.
 * SetAncher stores the anchor, precomputes directions and rotations toward its neighbours and
 * resets the offsets; the setters mark the view dirty, and Update recomputes the pose only while
 * it is dirty.
 */
using UnityEngine;
using LanteTra.Math;
using LanteTra.UI;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class CityMap : LanteTra.UI.CameraController 
			{
				public CityMap() : base()
				{
					anchors = new Anchor[]{
						new Anchor(	new Vector3(-0.64f, 17.73f, 22.19f),
						           	Quaternion.Euler(59f, 180, 0f)
						),
						new Anchor(	new Vector3(-59.74f, 19.3f, 22.8f),
						           	Quaternion.Euler(56.2f, 190, 0f)
						),
						new Anchor(	new Vector3(-146.1f, 17.1f, 32.3f),
						           	Quaternion.Euler(61.8f, 190, 0f)
						),
					};
					
					SetAncher(0);
				}

				public void SetAncher(int index)
				{
					currentAnchor = anchors[index];

					// The first anchor has no previous and the last no next; for those, the
					// neighbour fields keep whatever they held before.
					if(index > 0)
					{
						prewAncher = anchors[index - 1];
						// A unit vector toward the neighbour scaled to length 4, and a rotation
						// 10% of the way to the neighbour's.
						prewDirection = (prewAncher.position - currentAnchor.position).normalized * 4;
						prewRotation = Quaternion.Slerp(currentAnchor.rotation, prewAncher.rotation, 0.1f);
					}

					if(index < anchors.Length - 1)
					{
						nextAncher = anchors[index + 1];
						nextDirection = (nextAncher.position - currentAnchor.position).normalized * 4;
						nextRotation = Quaternion.Slerp(currentAnchor.rotation, nextAncher.rotation, 0.1f);
					}

					_scrollOffset = 0;
					_interpolation = 0;
					inited = false;
				}

				private bool inited;

				private Anchor[] anchors;
				private Anchor currentAnchor;

				Vector3 prewDirection;
				Vector3 nextDirection;

				Quaternion prewRotation;
				Quaternion nextRotation;

				Anchor prewAncher;
				Anchor nextAncher;

				public float _scrollOffset;
				public float scrollOffset
				{
					set
					{
						_scrollOffset = value;

						inited = false;
					}
				}

				public float _interpolation;
				public float interpolation
				{
					set
					{
						_interpolation = value;

						inited = false;
					}
				}

				public override void Update ()
				{
					base.Update ();
					// base.Update runs every frame; the pose is rebuilt only after SetAncher or a
					// setter cleared inited.
					if(inited)
						return;

					inited = true;

					Vector3 v = currentAnchor.position;
					Quaternion q = currentAnchor.rotation;

					if(_scrollOffset > 0)
					{
						
						// Positive offset leans toward the previous anchor: 0.5 moves 2 units
						// along prewDirection and slerps halfway to prewRotation.
						v += prewDirection * _scrollOffset;
						q = Quaternion.Slerp(q, prewRotation, _scrollOffset);

						// Interpolation then blends toward the neighbour's full pose; it has no
						// effect while scrollOffset is 0.
						if(_interpolation != 0)
						{
							v = Vector3.Lerp(v, prewAncher.position, _interpolation);
							q = Quaternion.Slerp(q, prewAncher.rotation, _interpolation);
						}
					}
					else if(_scrollOffset < 0)
					{
						// Subtracting a negative offset moves along nextDirection: -0.5 gives 2
						// units toward the next anchor.
						v -= nextDirection * _scrollOffset;
						q = Quaternion.Slerp(q, nextRotation, -_scrollOffset);

						if(_interpolation != 0)
						{
							v = Vector3.Lerp(v, nextAncher.position, _interpolation);
							q = Quaternion.Slerp(q, nextAncher.rotation, _interpolation);
						}
					}

					camera.position = v;
					camera.rotation = q;
				}

				private struct Anchor
				{
					public Vector3 position;
					public Quaternion rotation;

					public Anchor(Vector3 position, Quaternion rotation)
					{
						this.position = position;
						this.rotation = rotation;
					}
				}
			}
		}
	}
}
