/*
 * Creates and maintains the orthographic camera that draws the UI. Init builds the single instance
 * kept in current. The constructor sets the camera up with a pixel-space projection whose origin
 * is the top-left corner. Update recomputes sizes and matrices only when the screen size changes,
 * then increments a version counter and notifies Application. GUI_CameraBehaviour reads the
 * inverse half-sizes from current before each render.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public class CameraGUI
	{
		public GameObject goCamera;
		public Camera CameraComp;
		public float fScreenWidth;
		public float fScreenHeight;

		public float fScreenWidthHalf;
		public float fScreenHeightHalf;
		public float fScreenWidthHalfInvert;
		public float fScreenHeightHalfInvert;

		Vector2 _screenSize;

		public int _version;

		public static CameraGUI current;

		CameraGUI()
		{
			current = this;
			_version = 0;
			//----------камера для отрисовки интерфейсов----------

			goCamera = new GameObject("flatCamera");
			goCamera.AddComponent(typeof(GUI_CameraBehaviour));
			CameraComp = (Camera)goCamera.AddComponent(typeof(Camera));
			CameraComp.orthographic = true;
			
			fScreenWidth = Screen.width;
			fScreenHeight = Screen.height;
			
			// Renders only layer 20 and clears only depth, so the UI is drawn over the image left
			// by lower-depth cameras.
			CameraComp.cullingMask = 1 << 20;
			CameraComp.nearClipPlane = 0.3f;
			CameraComp.farClipPlane = 8;
			
			CameraComp.clearFlags = CameraClearFlags.Depth;
			CameraComp.eventMask = 0;
			CameraComp.depth = 10;
			
			// Starting at zero means the first Update with a real screen size counts as a change.
			_screenSize = new Vector2(0, 0);
			
			fScreenWidthHalf = fScreenWidth * 0.5f;
			fScreenWidthHalfInvert = 1.0f / fScreenWidthHalf;
			fScreenHeightHalf = fScreenHeight * 0.5f;
			fScreenHeightHalfInvert = 1.0f / fScreenHeightHalf;
			
			// Passing height as bottom and 0 as top puts y = 0 at the screen top, with y growing
			// downward.
			CameraComp.projectionMatrix = Matrix4x4.Ortho(0, fScreenWidth, fScreenHeight, 0, 100, -1000);
			
			Matrix4x4 mp = Matrix4x4.identity;
			// Translates world coordinates by -0.3 on x and y before projection.
			mp.m03 = -0.3f;
			mp.m13 = -0.3f;
			CameraComp.worldToCameraMatrix = mp;
			//гарантия порядка отрисовки интерфейса
			CameraComp.transparencySortMode = TransparencySortMode.Orthographic;
		}

		internal static void Init()
		{
			current = new CameraGUI();
		}

		internal static void Reset()
		{
			if(current != null)
				current.Remove();
			current = null;
		}

		internal static void Update(Vector2 v2ScreenSize)
		{
			current.UpdateCamers(v2ScreenSize);
		}

		/// <summary>
		/// Width and height come from _screenSize, which stays zero until the first Update.
		/// </summary>
		public static int version{get{ return current._version;}}
		public static float width{get{ return current._screenSize.x;}}
		public static float height{get{ return current._screenSize.y;}}

		void UpdateCamers(Vector2 v2ScreenSize)
		{
			// An unchanged size does nothing, so calling this every frame is cheap and version
			// rises only on real changes.
			if(_screenSize != v2ScreenSize)
			{
				_version++;
				fScreenWidth = v2ScreenSize.x;
				fScreenHeight = v2ScreenSize.y;
				_screenSize = v2ScreenSize;
				
				fScreenWidthHalf = fScreenWidth * 0.5f;
				fScreenWidthHalfInvert = 1.0f / fScreenWidthHalf;
				fScreenHeightHalf = fScreenHeight * 0.5f;
				fScreenHeightHalfInvert = 1.0f / fScreenHeightHalf;
				
				CameraComp.projectionMatrix = Matrix4x4.Ortho(0, fScreenWidth, fScreenHeight, 0, 100, -100);
				Matrix4x4 mp = Matrix4x4.identity;
				mp.m03 = -0.3f;
				mp.m13 = -0.3f;
				CameraComp.worldToCameraMatrix = mp;
				Application.ScreenSizeChanged();
			}
		}

		void Remove()
		{
			if(goCamera)
				Object.Destroy(goCamera);
		}
	}
}
