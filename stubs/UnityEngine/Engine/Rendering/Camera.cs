// Stand-in for the Unity engine: Camera. It draws nothing, but rendering sends its scripts their messages
// (OnPreCull, OnPreRender, OnPostRender, OnRenderImage) and WorldToScreenPoint computes from the camera's
// transform, projection (field of view or orthographic size) and the screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private Matrix4x4? _projectionMatrix;
		private Matrix4x4? _worldToCameraMatrix;
		private Rect? _pixelRect;

		public int cullingMask = -1;
		public int eventMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public float fieldOfView = 60f;
		public float depth;
		public bool orthographic;
		// the orthographic camera sees this many units up from its centre
		internal float orthographicSize = 5f;
		public UnityEngine.Rendering.OpaqueSortMode opaqueSortMode;
		public TransparencySortMode transparencySortMode;

		// the target's pixels (the render texture's, else the screen's) unless set
		public Rect pixelRect
		{
			get
			{
				if (_pixelRect.HasValue) return _pixelRect.Value;
				return (object)targetTexture != null
					? new Rect(0f, 0f, targetTexture.width, targetTexture.height)
					: new Rect(0f, 0f, Screen.width, Screen.height);
			}
			set { _pixelRect = value; }
		}

		public int pixelWidth
		{
			get { return (int)pixelRect.width; }
		}

		public int pixelHeight
		{
			get { return (int)pixelRect.height; }
		}

		private float aspect
		{
			get { return pixelRect.height == 0f ? 1f : pixelRect.width / pixelRect.height; }
		}

		// set: used as given; else made from the field of view or the orthographic size (OpenGL clip space)
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (_projectionMatrix.HasValue) return _projectionMatrix.Value;
				if (orthographic)
				{
					float h = orthographicSize;
					return Matrix4x4.Ortho(-h * aspect, h * aspect, -h, h, nearClipPlane, farClipPlane);
				}
				float f = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
				Matrix4x4 m = new Matrix4x4();
				m.m00 = f / aspect;
				m.m11 = f;
				m.m22 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
				m.m23 = -2f * farClipPlane * nearClipPlane / (farClipPlane - nearClipPlane);
				m.m32 = -1f;
				return m;
			}
			set { _projectionMatrix = value; }
		}

		// set: used as given; else the transform's world-to-local with z turned (the camera looks down -z)
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (_worldToCameraMatrix.HasValue) return _worldToCameraMatrix.Value;
				Matrix4x4 flip = Matrix4x4.identity;
				flip.m22 = -1f;
				Matrix4x4 w = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				return flip * w;
			}
			set { _worldToCameraMatrix = value; }
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return worldToCameraMatrix.inverse; }
		}

		// pixels from the bottom left of the screen; z is the distance in front of the camera
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w == 0f ? 1f : clip.w;
			Rect r = pixelRect;
			return new Vector3(r.x + (clip.x / w + 1f) * 0.5f * r.width, r.y + (clip.y / w + 1f) * 0.5f * r.height, -view.z);
		}

		// draws nothing; the camera's scripts get their messages
		public void Render()
		{
			Messages.Render(this);
		}

		public bool RenderToCubemap(RenderTexture cubemap)
		{
			return RenderToCubemap(cubemap, 63);
		}

		public bool RenderToCubemap(RenderTexture cubemap, int faceMask)
		{
			Messages.Render(this);
			return true;
		}

		// every enabled camera of the scene, lowest depth first (the frame loop's rendering)
		internal static void RenderAll()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (GameObject go in GameObject.scene.ToArray())
			{
				foreach (Camera c in go.GetComponents<Camera>())
				{
					if (c.isActiveAndEnabled) cameras.Add(c);
				}
			}
			cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
			foreach (Camera c in cameras)
			{
				if (c.isActiveAndEnabled) c.Render();
			}
		}
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum TransparencySortMode
	{
		Default,
		Perspective,
		Orthographic
	}
}
