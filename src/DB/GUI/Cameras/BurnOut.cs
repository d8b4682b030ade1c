/*
 * Keeps the camera aimed at a point under one suspension of a stopped car, shaking it briefly at
 * random while tire heating is optimal. The constructor stops the car and picks the suspension by
 * drive type; Update rebuilds the look target and camera position every frame and orients the
 * shake by the previous frame's rotation.
 */
using UnityEngine;
using DB.Physic.Car;
using DB.Race;
using LanteTra.UI;
using LanteTra.Tools.Unity;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class BurnOut : LanteTra.UI.CameraController 
			{
				CarPhysic carPhysic;
				TireHeating heating;

				public bool cametaFixed;

				Vector3 lastCamPos;

				Suspension suspension;
				Cars.DriveType driveType;

				float delay;
				float vibrationLength;
				Vector3 vibrationOffset;
				Quaternion lastRotation;

				static AnimationCurve vibrationProgressCurve;

				static BurnOut()
				{
					vibrationProgressCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0.2747518:0.2747518;0.2016253:1.007156:0.1174323:0.1174323;1:-0.001763582:-0.8578964:-0.8578964");
				}

				public BurnOut(CarPhysic carPhysic, TireHeating heating)
				{
					this.carPhysic = carPhysic;
					this.heating = heating;

					this.carPhysic.gearBox.Reset();
					this.carPhysic.velocity = Vector3.zero;
					
					driveType = carPhysic.drive.driveType;
					// Rear and full drive watch the left rear suspension, front drive the left
					// front one.
					switch (driveType)
					{
						case Cars.DriveType.back:
						suspension = carPhysic.suspensionPhysic[(int)Physic.carDefaults.SuspForceSide.Left_Back];
						break;
						case Cars.DriveType.full:
						suspension = carPhysic.suspensionPhysic[(int)Physic.carDefaults.SuspForceSide.Left_Back];
						break;
						case Cars.DriveType.front:
						suspension = carPhysic.suspensionPhysic[(int)Physic.carDefaults.SuspForceSide.Left_Front];
						break;
					}
				}
				
				public override void Update ()
				{
					base.Update ();

					Vector3 carwhl = suspension.basePoint;
					// Moves the local point down by minimal height, current stroke and 0.2, and up
					// by disk radius and tire height, before PointToWorld converts it.
					carwhl.y -= suspension.suspMiminalHeihgt + suspension.suspCurrentStroke - suspension.whlDiskRadius - suspension.whlTireHeight + 0.2f;
					carwhl = carPhysic.PointToWorld(carwhl);


					Vector3 pos = carPhysic.position;
					pos.y = 0.42f;
					pos.x += 2.7f;
					
					switch (driveType)
					{
						case Cars.DriveType.back:
						case Cars.DriveType.full:
						pos.z += suspension.basePoint.z - 1f;
						break;
						case Cars.DriveType.front:
						pos.z += suspension.basePoint.z + 1f;
						break;
					}

					delay += Time.deltaTime;

					if(heating.isOptimal && delay >= vibrationLength)
					{
						vibrationLength = Random.Range(0.07f, 0.15f);
						delay = 0;

						if(Random.value >= 0.5f)
						{
							// Shake size scales with the period: a 0.1 s period gives an offset of
							// 0.01 in the plane of last frame's right and up axes.
							Vector2 shift = Random.insideUnitCircle.normalized * (vibrationLength * 0.1f);
							Vector3 right = lastRotation * Vector3.right;
							Vector3 up = lastRotation * Vector3.up;
							vibrationOffset = right * shift.x + up * shift.y;
						}
						else
							vibrationOffset = Vector3.zero;
					}

					// Once delay passes the period, progress clamps at 1; while vibrationLength is
					// still 0 the division gives infinity, which the clamp also turns into 1.
					float vibrationProgress = delay / vibrationLength;
					if(vibrationProgress > 1)
						vibrationProgress = 1;

					Vector3 shake = vibrationOffset * vibrationProgressCurve.Evaluate(vibrationProgress);
					pos += shake;
					carwhl += shake * 1.2f;

					// When fixed, the stored position is used and its shake is dropped, but the
					// look target still shakes and the rotation keeps tracking it.
					if(!cametaFixed)
						lastCamPos = pos;
					else
						pos = lastCamPos;
					
					camera.position = pos;
					camera.rotation = lastRotation = Quaternion.LookRotation(carwhl - pos);
				}

			}
		}
	}
}
