/*
 * Makes the camera drift gently around an anchor pose given to SetAnchor. A random, spring-damped
 * offset shifts the position and tilts the rotation, while the field of view wanders between
 * random targets. Update must run every frame, and floatingMagnetude scales how strongly the
 * offset shows.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
	public class FloatHandledCamera : CameraController
	{
		Vector3 cameraAnchorPosition;
		Quaternion cameraAnchorRotation;

		Vector3 cameraOffset;
		Vector3 offsetVelocity;

		float veloUpdateDelay;

		float fovTarget = 60;
		float fovCurrent = 60;
		float fovUpdateDelay = 0.5f;

		protected float floatingMagnetude = 1;

		public void SetAnchor(Vector3 position, Quaternion rotation)
		{
			cameraAnchorPosition = position;
			cameraAnchorRotation = rotation;
		}

		public override void Update()
		{
			base.Update();

			veloUpdateDelay -= Time.deltaTime;
			fovUpdateDelay -= Time.deltaTime;

			if (veloUpdateDelay < 0)
			{
				// Every 0.3 s the velocity gets a random kick, a pull back toward the anchor
				// proportional to the offset, and 1% damping.
				offsetVelocity += UnityEngine.Random.insideUnitSphere * 0.3f + (-cameraOffset) * 0.5f - offsetVelocity * 0.01f;
				veloUpdateDelay = 0.3f;
			}


			if (fovUpdateDelay < 0)
			{
				// The integer Range excludes its upper bound, so targets run from 57 to 62. The
				// next change comes after 0.7 to 8.7 s, averaging 4.7 s because it sums four
				// uniform values.
				fovTarget = UnityEngine.Random.Range(57, 63);
				fovUpdateDelay = UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value;
				fovUpdateDelay = fovUpdateDelay * 8 * 0.25f + 0.7f;
			}

			cameraOffset += offsetVelocity * Time.deltaTime * 0.03f;

			camera.focusDistance = 1.5f;

			camera.position = cameraAnchorPosition + cameraOffset * floatingMagnetude;
			camera.rotation = cameraAnchorRotation * Quaternion.Euler(cameraOffset * 5 * floatingMagnetude);

			// Moves one ninth of the way to the target per frame, so how fast it settles depends
			// on frame rate.
			fovCurrent = (fovCurrent * 8f + fovTarget) / 9;

			fov = fovCurrent;
		}
	}
}
