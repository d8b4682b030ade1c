/*
 * Show-room camera with a fixed pose and focus distance, choosing field of view and pose once from
 * the screen aspect at construction.
 */
using UnityEngine;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class ShowRoom : LanteTra.UI.CameraController 
			{

				float aspect;
				public ShowRoom() : base()
				{
					aspect = LanteTra.UI.CameraGUI.width / LanteTra.UI.CameraGUI.height;

					// A 1920x1080 screen gives about 1.78, so 50 degrees and the first pose.
					if(aspect > 1.58f) //16/10
						_fov = 50;
					else
						_fov = 60;
				}

				public override void Update ()
				{




					base.Update ();
					if(aspect > 1.58f)
					{
						camera.position = new Vector3(-1.978f, 1.053f, -4.007f);
						camera.rotation = Quaternion.Euler(6, 25f, 0);
					}
					else 
					{
						camera.position = new Vector3(-1.9f, 1.053f, -4.007f);
						camera.rotation = Quaternion.Euler(6, 26f, 0);
					}
					camera.focusDistance = 4;

				}
			}
		}
	}
}
