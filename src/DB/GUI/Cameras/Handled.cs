/*
 * Camera controller that copies the public position and rotation fields to the camera on every
 * update, logging a metric event and throwing, both tagged with owner, if the camera was removed.
 */
using UnityEngine;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class Handled : LanteTra.UI.CameraController 
			{
				public Vector3 cameraPosition;
				public Quaternion cameraRotation;

				public string owner {get;set;}
				
				public Handled(string owner) : base()

				{
					this.owner = owner;
				}

				public override void Update ()
				{
					base.Update ();
					
					if(camera.removed)
					{
						Metrics.LogEvent("issue", new MetricEventParam("RemovedCameraUpdate", owner));
						throw new System.Exception("Update controller "+owner+" with already removed camera");
					}
					camera.position = cameraPosition;
					camera.rotation = cameraRotation;
				}

				

			}
		}
	}
}
