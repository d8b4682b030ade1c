/*
 * Orbits a camera around a car, driven by finger drags hooked up through AppendGUIController.
 * Horizontal drags set an angular velocity that turns rotationAngle and decays under friction.
 * Vertical drags set a zoom velocity that moves zoom within 0 to 1. Each Update places the camera
 * on a curve around a look target, which itself shifts along an ellipse around basePosition, and
 * aims the camera at that target.
 */
using LanteTra;
using LanteTra.Math;
using LanteTra.UI;
using System;
using UnityEngine;
using Environment = LanteTra.Environment;

namespace DB.GUI.Cameras
{
	public class Garage : CameraController
	{
		Environment environmant;

		bool needUpdate = false;

		float rotationAngle;
		float zoom;

		public float carBaseLength;
		public Vector3 basePosition;

		const float dragRotationMin = 0.8f;
		const float dragRotationKoef = 0.8f;

		const float maxRotationVel = 4.6f;
		const float maxRotationAccel = 50f;

		const float maxZoomVel = 0.7f;
		const float maxZoomAccel = 0.3f;
		const float dragZoomMin = 0.05f;
		const float dragZoomKoef = 0.08f;

		Vector2 angularVel;

		public Garage(Environment environmant)
		{
			this.environmant = environmant;

			carBaseLength = 1.2f;
			basePosition = new Vector3(0, 0.6f, 0);
			// Zoom starts at 0.3, the value of maxZoomAccel.
			zoom = maxZoomAccel;

			angularVel = Vector2.zero;

			rotationAngle = -0.8f;
		}

		static Vector2 cpP0 = new Vector2(2.7f, 0f);
		static Vector2 cpP1 = new Vector2(3.8f, 0.5f);
		static Vector2 cpP2 = new Vector2(4f, 2.3f);
		public override void Update()
		{
			base.Update();
			// The flag is set just before the check, so the block below runs on every frame.
			needUpdate = true;

			if (needUpdate)
			{
				Vector3 carP = basePosition;
				Vector3 camP = Vector3.zero;

				float d = Time.deltaTime;

				if (angularVel.x != 0)
				{
					// Friction opposes the velocity and grows with it. At speed 2, f is -(0.8 +
					// 1.6) = -2.4, so at 60 fps the speed drops by about 0.04 per frame.
					float f = dragRotationMin + Mathf.Abs(angularVel.x) * dragRotationKoef;
					if (angularVel.x > 0) f = -f;

					rotationAngle += angularVel.x * d + f * (d * d) * 0.5f;

					if (rotationAngle > Mathf.PI * 2f)
						rotationAngle -= Mathf.PI * 2f;

					if (rotationAngle < 0)
						rotationAngle += Mathf.PI * 2f;

					angularVel.x += f * d;

					// Once friction has pushed the velocity past zero, the velocity takes
					// friction's sign; it is then stopped instead of allowed to reverse.
					if (angularVel.x * f > 0)
					{
						angularVel.x = 0f;
					}
				}

				// Added once per frame without Time.deltaTime, unlike rotation. The drag below
				// eases the velocity toward zero from either side.
				zoom += angularVel.y;

				if (angularVel.y > 0f)
				{
					angularVel.y -= (dragZoomMin + angularVel.y * dragZoomKoef) * Time.deltaTime;

					if (angularVel.y < 0f)
					{
						angularVel.y = 0;
					}
				}
				else
				if (angularVel.y < 0f)
				{
					angularVel.y += (dragZoomMin - angularVel.y * dragZoomKoef) * Time.deltaTime;

					if (angularVel.y > 0f)
					{
						angularVel.y = 0;
					}
				}

				if (zoom < 0) zoom = 0;
				if (zoom > 1) zoom = 1;

				float angleX = (float)Math.Cos(rotationAngle);
				float angleZ = (float)Math.Sin(rotationAngle);

				// The look target moves on an ellipse whose half-lengths are carBaseLength and
				// half of it, so the camera aims at different parts of the car as it circles.
				carP += Vector3.forward * (angleX * carBaseLength) + Vector3.right * (angleZ * carBaseLength * 0.5f);

				Vector3 sideVec = new Vector3((float)Math.Sin(rotationAngle), 0f, (float)Math.Cos(rotationAngle));

				// Horizontal distance and height both come from cpP0 to cpP2 blended by zoom, so
				// zooming changes distance and elevation together.
				camP = carP
					+ sideVec * Interpolation.BezierQuadratic(cpP0.x, cpP1.x, cpP2.x, zoom)
					+ Vector3.up * Interpolation.BezierQuadratic(cpP0.y, cpP1.y, cpP2.y, zoom);

				camera.focusDistance = (camP - carP).magnitude;

				_camera.position = camP;
				_camera.rotation = Quaternion.LookRotation(carP - camP);

				needUpdate = false;
			}
		}

		public void AppendGUIController(Element target)
		{
			target.OnFingerDown((s, e) =>
			{
				FingerTouchState t = e.addParams as FingerTouchState;

				// Touches that begin on an obstructed element are ignored.
				if (e.sourceElement.inheritedObstruction) return;

				t.onUpdate += (f) =>
				{
					// Deltas are normalized by screen height; a 54-pixel horizontal move on a
					// 1080-pixel-high screen gives dragX 1.0. The velocity then moves 55% of the
					// way toward it (0.55 from rest) and is clamped to ±4.6 for rotation and ±0.7
					// for zoom.
					var dragX = f.deltaPosition.x / LanteTra.UI.GUI.active.screenHeight * 20f;
					var dragZ = f.deltaPosition.y / LanteTra.UI.GUI.active.screenHeight * 1.0f;

					if (dragX > maxRotationAccel) dragX = maxRotationAccel;
					if (dragX < -maxRotationAccel) dragX = -maxRotationAccel;

					angularVel.x = angularVel.x + (dragX - angularVel.x) * 0.55f;
					angularVel.y = angularVel.y + (dragZ - angularVel.y) * 0.55f;

					if (angularVel.x > maxRotationVel)
					{
						angularVel.x = maxRotationVel;
					}
					else
					if (angularVel.x < -maxRotationVel)
					{
						angularVel.x = -maxRotationVel;
					}



					if (angularVel.y > maxZoomVel)
					{
						angularVel.y = maxZoomVel;
					}
					else
					if (angularVel.y < -maxZoomVel)
					{
						angularVel.y = -maxZoomVel;
					}
				};
			});
		}
	}
}
