using System;
using UnityEngine;
using LanteTra.UI;

namespace LanteTra.Tools.Unity
{
	/// <summary>
	/// Flat mirror (wet road, glossy floor): a camera renders the view camera's picture reflected in the mirror plane
	/// into mipLevels[0]; every next level is the previous one at half size (a blurrier reflection)
	/// </summary>
	public class FlatMirror
	{
		public readonly RenderTexture[] mipLevels;

		private GameObject goCamera;
		private Camera mirrorCamera;
		private MainGameCamera viewCamera;
		private Plane plane = new Plane(Vector3.up, 0);
		private bool layerMaskSet;
		private UpdatableObject_After updater;

		/// <param name="downScale">the first level is the screen's size divided by it</param>
		/// <param name="levelsCount">count of levels</param>
		/// <param name="antiAliasing">of the first level (0: none)</param>
		public FlatMirror(int downScale, int levelsCount, int antiAliasing)
		{
			int width = Screen.width / downScale;
			int height = Screen.height / downScale;
			// levelsCount must be at least 1, because level 0 is the camera's target.
			mipLevels = new RenderTexture[levelsCount];
			for (int i = 0; i < levelsCount; i++)
			{
				// Each level halves the previous one by shifting, and never goes below 1 pixel.
				// Only level 0 gets a 16-bit depth buffer. Example: 1920 wide with downScale 2
				// gives 960, 480, 240.
				mipLevels[i] = new RenderTexture((width >> i) > 0 ? width >> i : 1, (height >> i) > 0 ? height >> i : 1, i == 0 ? 16 : 0);
			}
			mipLevels[0].antiAliasing = antiAliasing > 1 ? antiAliasing : 1;

			goCamera = new GameObject("flatMirror");
			mirrorCamera = goCamera.AddComponent<Camera>();
			mirrorCamera.targetTexture = mipLevels[0];
			// A camera with lower depth renders earlier, so the texture is filled before cameras
			// of higher depth draw.
			mirrorCamera.depth = -10;
			mirrorCamera.enabled = false;
			var behaviour = goCamera.AddComponent<FlatMirror_Camera>();
			// The smaller levels are blitted right after the mirror renders, so every level comes
			// from this frame's picture.
			behaviour.postRender = BuildLevels;

			updater = new UpdatableObject_After(Update).Enable();
		}

		public FlatMirror SetViewCamera(MainGameCamera camera)
		{
			viewCamera = camera;
			// The view camera's layers are copied only while SetLayerMask has not been called. A
			// later SetLayerMask overrides them.
			if (!layerMaskSet) { mirrorCamera.cullingMask = camera.unityCamera.cullingMask; }
			return this;
		}

		public FlatMirror SetMirrorPlane(Plane plane)
		{
			this.plane = plane;
			return this;
		}

		/// <summary>
		/// Layers that the mirror reflects
		/// </summary>
		public FlatMirror SetLayerMask(int mask)
		{
			mirrorCamera.cullingMask = mask;
			layerMaskSet = true;
			return this;
		}

		public void Remove()
		{
			updater.Disable();
			UnityEngine.Object.Destroy(goCamera);
			for (int i = 0; i < mipLevels.Length; i++)
			{
				UnityEngine.Object.Destroy(mipLevels[i]);
			}
		}

		// after the frame's update: follows the view camera, seen through the mirror
		private void Update(float deltaTime)
		{
			if (viewCamera == null || viewCamera.removed)
			{
				mirrorCamera.enabled = false;
				return;
			}
			Camera view = viewCamera.unityCamera;
			mirrorCamera.enabled = view.isActiveAndEnabled;
			mirrorCamera.fieldOfView = view.fieldOfView;
			mirrorCamera.nearClipPlane = view.nearClipPlane;
			mirrorCamera.farClipPlane = view.farClipPlane;
			mirrorCamera.projectionMatrix = view.projectionMatrix;
			// Points are reflected in the plane first, then passed through the view camera's
			// transform. Example: with the up plane at distance 0, world y changes sign.
			mirrorCamera.worldToCameraMatrix = view.worldToCameraMatrix * Reflection(plane);
		}

		// the reflection turns the faces' winding: FlatMirror_Camera inverts culling while it renders
		private static Matrix4x4 Reflection(Plane plane)
		{
			// Householder reflection p' = p - 2(n·p + d)n, for a plane with n·p + d = 0. n must be
			// unit length.
			Vector3 n = plane.normal;
			float d = plane.distance;
			Matrix4x4 m = Matrix4x4.identity;
			m.m00 = 1 - 2 * n.x * n.x; m.m01 = -2 * n.x * n.y;    m.m02 = -2 * n.x * n.z;    m.m03 = -2 * d * n.x;
			m.m10 = -2 * n.y * n.x;    m.m11 = 1 - 2 * n.y * n.y; m.m12 = -2 * n.y * n.z;    m.m13 = -2 * d * n.y;
			m.m20 = -2 * n.z * n.x;    m.m21 = -2 * n.z * n.y;    m.m22 = 1 - 2 * n.z * n.z; m.m23 = -2 * d * n.z;
			return m;
		}

		private void BuildLevels()
		{
			for (int i = 1; i < mipLevels.Length; i++)
			{
				Graphics.Blit(mipLevels[i - 1], mipLevels[i]);
			}
		}
	}
}
