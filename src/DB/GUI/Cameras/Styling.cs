/*
 * Styling camera that shows the pose stored for the focused styling slot, with a slow random
 * drift. SetFocusSlot switches poses instantly; Update kicks a drift velocity every 0.2 s,
 * integrates it into an offset and adds that offset to the slot's position and, times 5, as Euler
 * degrees to its rotation.
 */
using UnityEngine;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class Styling : LanteTra.UI.CameraController 
			{
				private enum State
				{
					interpolate,
					idle
				}

				/// <summary>
				/// Eight-entry tables indexed by a styling slot's integer value; currentIndex
				/// starts at 0.
				/// </summary>
				private Vector3[] pos;
				private Quaternion[] rot;

				int currentIndex;


				public Styling() : base()
				{
					pos = new Vector3[8];
					rot = new Quaternion[8];
					
					pos[(int)Cars.StylingSlots.blackIn]   = new Vector3(-1.421f, 0.710f, 3.363f);
					rot[(int)Cars.StylingSlots.blackIn]   = Quaternion.Euler(6.103f, 147.79f, 13.43f);

					pos[(int)Cars.StylingSlots.blackOut]   = new Vector3(-1.345f, 0.601f, 3.443f);
					rot[(int)Cars.StylingSlots.blackOut]   = Quaternion.Euler(6.21f, 147.79f, 13.43f);

					pos[(int)Cars.StylingSlots.glossAero]    = new Vector3(-1.19f, 1.476f, 3.202f);
					rot[(int)Cars.StylingSlots.glossAero]    = Quaternion.Euler(23.54f, 153.22f, 0);

					pos[(int)Cars.StylingSlots.flames]        = new Vector3(-1.339f, 0.802f, -3.739f);
					rot[(int)Cars.StylingSlots.flames]        = Quaternion.Euler(4.41f, 29.06f, 0.808f);

					pos[(int)Cars.StylingSlots.brakes]  = new Vector3(-1.052f, 0.853f, -3.889f);
					rot[(int)Cars.StylingSlots.brakes]  = Quaternion.Euler(4.39f, 29.06f, 0.808f);

					pos[(int)Cars.StylingSlots.colorBody]    = new Vector3(1.420f, 1.86f, -3.307f);
					rot[(int)Cars.StylingSlots.colorBody]    = Quaternion.Euler(24.40f, 327.06f, 5.579f);

					pos[(int)Cars.StylingSlots.suspension]   = new Vector3(-2.886f, 1.147f, 0.594f);
					rot[(int)Cars.StylingSlots.suspension]   = Quaternion.Euler(11.46f, -254.81f, 358.14f);
				}


				public void SetFocusSlot(Cars.StylingSlots slot)
				{
					currentIndex = (int)slot;
				}

				Vector3 PrepareInitVector(Vector3 v)
				{
					v.y -= 0.7f;
					return v;
				}

				Vector3 cameraOffset;

				Vector3 offsetVelocity;

				float veloUpdateDelay;

				public override void Update ()
				{
					base.Update ();

					veloUpdateDelay += Time.deltaTime;

					if(veloUpdateDelay > 0.2f)
					{
						// Random kick up to 0.3, half the offset pulled back toward zero, 3%
						// damping: an offset of 0.1 on y adds -0.05 to y velocity.
						offsetVelocity += Random.insideUnitSphere * 0.3f + (-cameraOffset) * 0.5f - offsetVelocity * 0.03f;
						veloUpdateDelay = 0;
					}

					// Drift integrates at 0.03, two and a half times the settings camera's factor.
					cameraOffset += offsetVelocity * Time.deltaTime * 0.03f;

					camera.focusDistance = 1.5f;
					camera.position = pos[currentIndex] + cameraOffset;
					camera.rotation = Quaternion.Euler(cameraOffset * 5) * rot[currentIndex];

				}


			}
		}
	}
}
