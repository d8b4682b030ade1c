/*
 * Floating camera that rests at one of four stored poses and every few seconds travels to a
 * randomly chosen one over 0.6 s. Update advances a two-state routine, feeds the current pose to
 * SetAnchor, and calls base.Update last.
 */
using UnityEngine;

using LanteTra.UI;
using LanteTra.Tools.Unity;
using LanteTra.Math;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class ProfileSelect : FloatHandledCamera
			{

				#region routine

				private enum Routine
				{
					interpolate,
					idle
				}

				private Routine currentRoutine = Routine.idle;

				#endregion
				private struct CameraData
				{
					public Vector3 position;
					public Quaternion rotation;
					public float magnitude;
					
					public CameraData(Vector3 position, Quaternion rotation, float aplitude)
					{
						this.position = position;
						this.rotation = rotation;
						magnitude = aplitude;
					}
					
				}
				
				private CameraData[] cameraData;
				private CameraData from;
				private CameraData target;

				int currentIndex;

				public ProfileSelect() : base()
				{
					



					cameraData = new CameraData[] {
							new CameraData(new Vector3(3.95f,  0.96f,   -1.39f), Quaternion.Euler(7,        -73.9f,     -2.53f), 1f),
							new CameraData(new Vector3(4.28f,  1.86f,   0.9f  ), Quaternion.Euler(15.15f,   -95.025f,   8.31f), 1f),
							new CameraData(new Vector3(2.39f,  0.91f,   -2.99f), Quaternion.Euler(12.951f,  -52.108f,   -10.437f), 1f),
							new CameraData(new Vector3(3.27f,  0.95f,   2.84f ), Quaternion.Euler(13.533f,  -123.48f,   6.25f), 1f),
						};

					currentIndex = 0;
					currentRoutine = Routine.idle;

					from = cameraData[currentIndex];

				
					SetAnchor(from.position, from.rotation);

				}
				
				float routineProgress;
				const float  travelTime = 0.6f;
				float idleTime = 0;

				public override void Update ()
				{
					
					routineProgress += Time.deltaTime;

					switch (currentRoutine) 
					{
						case Routine.idle:


						// idleTime starts at 0, so the first Update starts a travel at once.
						if(routineProgress >= idleTime)
						{
							routineProgress = 0;
							currentRoutine = Routine.interpolate;
							from = cameraData[currentIndex];
							// The int overload excludes the upper bound, so any of the four poses
							// can come out, including the current one, which makes that travel
							// stand still.
							currentIndex = (int)(Random.Range(0, cameraData.Length));
							target = cameraData[currentIndex];
						}

							break;
						case Routine.interpolate:
							
							// progress runs from 0 to 1 over travelTime; HermiteCubicSimple
							// reshapes it before the lerp and slerp.
							float progress = routineProgress / travelTime;

							if (progress >= 1)
							{
								currentRoutine = Routine.idle;
								progress = 1;

								floatingMagnetude = target.magnitude;

								SetAnchor(target.position, target.rotation);
								
								// The int overload gives 4 or 5. routineProgress is not reset
								// here, so it already holds about 0.6 and the rest lasts about 3.4
								// or 4.4 s.
								idleTime = Random.Range(4, 6);
							}
							else
							{
								
								float power = LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0, progress);
								
								SetAnchor
								(
									Vector3.Lerp(from.position, target.position, power),
									Quaternion.Slerp(from.rotation, target.rotation, power)
								);
								
							}
							break;
					}

					base.Update();
				}

			}
		}
	}
}
