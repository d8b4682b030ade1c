/*
 * Floating camera that moves between two views aimed at points under suspensions 3 and 1 of a car,
 * taking 0.6 s per move. The constructor derives both poses and starts at the first; SetSlot picks
 * a travel direction and Update moves the anchor along it before calling base.Update.
 */
using UnityEngine;

using LanteTra.UI;
using LanteTra.Math;

namespace DB
{
	namespace GUI 
	{
		namespace Cameras
		{
			public class WheelsPrewiew : FloatHandledCamera
			{
				private enum Routine
				{
					idle,
					toSlot1,
					toSlot2
				}
				
				
				
				Routine currentRoutine;
				float routineProgress;
				const float  travelTime = 0.6f;

				Vector3 slot1_pos;
				Vector3 slot2_pos;

				Quaternion slot1_rot;
				Quaternion slot2_rot;

				int currentSlot;

				public WheelsPrewiew(DB.Cars.Car car)
				{
					DB.Physic.Car.Suspension sus = car.physic.suspensionPhysic[3];

					Vector3 point = sus.basePoint;
					// The point sits below the suspension base by minimal height plus pastStroke;
					// the camera is placed at the world offset dist from it and looks back along
					// -dist.
					point.y -=  (sus.suspMiminalHeihgt + sus.pastStroke);

					Vector3 dist = new Vector3(-1, 0.1f, 0.5f);

					slot1_pos = car.physic.PointToWorld(point) + dist;
					slot1_rot = Quaternion.LookRotation(-dist);

					sus = car.physic.suspensionPhysic[1];
					
					point = sus.basePoint;
					point.y -=  (sus.suspMiminalHeihgt + sus.pastStroke);

					dist = new Vector3(-1, 0.1f, -0.5f);
					
					slot2_pos = car.physic.PointToWorld(point) + dist;
					slot2_rot = Quaternion.LookRotation(-dist);;
					

					SetAnchor(slot1_pos, slot1_rot);
					floatingMagnetude = 0.375f;
					currentRoutine = Routine.idle;
				}

				public void SetSlot(int slot)
				{
					// currentSlot starts at 0, matching the initial first view, so SetSlot(0)
					// before any change does nothing; values other than 0 and 1 only reset
					// progress.
					if(currentSlot == slot)	
						return;

					currentSlot = slot;

					if(slot == 1)
					{
						currentRoutine = Routine.toSlot2;
					}

					if(slot == 0)
					{
						currentRoutine = Routine.toSlot1;
					}

					routineProgress = 0;
				}
				
				public override void Update ()
				{

					routineProgress += Time.deltaTime;
					
					float progress = routineProgress / travelTime;
					
					float power = 0;
					
					// Idle sets no anchor, so the camera stays at its last pose; each travel
					// starts from the opposite stored pose, not from where the camera currently
					// is.
					switch (currentRoutine) 
					{
						case Routine.toSlot1:;
						
							if (progress >= 1)
							{
								currentRoutine = Routine.idle;
								progress = 1;
							}

							power = LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0, progress);
							SetAnchor
							(
								slot2_pos * (1 - power) + slot1_pos * power,
								Quaternion.Slerp(slot2_rot, slot1_rot, power)						
							);
							break;
						case Routine.toSlot2:;

							if (progress >= 1)
							{
								currentRoutine = Routine.idle; 
								progress = 1;
							}
							
							
							power = LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0, progress);
							
							SetAnchor
							(
								Vector3.Lerp(slot1_pos, slot2_pos, power),
								Quaternion.Slerp(slot1_rot, slot2_rot, power)
							);

							break;
					}
					
					
					base.Update();
				}

			}
		}
	}
}
