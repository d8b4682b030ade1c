/*
 * Wraps a Unity camera in Camera3D. Camera3D creates the camera's GameObject, mirrors position and
 * rotation onto its transform, toggles it on and off, and can freeze output by rendering once into
 * a temporary RenderTexture. MainGameCamera adds CameraBehaveor, which publishes the camera's
 * axes, position and camera-to-world matrix as global shader values before each render, plus a
 * flare layer and an audio listener enabled only while the camera is active. CameraController
 * subclasses hold a Camera3D and push field of view into it. CC_FixedCamera queues a position and
 * rotation and applies them on its next Update.
 */
using UnityEngine;
using System;
using LanteTra.Develop;


namespace LanteTra.UI
{
    #region Camera3D
    public class CameraBehaveor : MonoBehaviour
    {
        public Camera3D camera3d;
        public Transform camTrans;

        /// <summary>
        /// Unity calls OnPreRender before this camera renders, so shaders read this frame's
        /// camera_* globals. camera3d and camTrans must already be assigned, which the
        /// MainGameCamera constructor does.
        /// </summary>
        void OnPreRender()
        {
            Shader.SetGlobalVector("camera_right", camTrans.right);
            Shader.SetGlobalVector("camera_up", camTrans.up);
            Shader.SetGlobalVector("camera_forward", camTrans.forward);
            Shader.SetGlobalVector("camera_position", camTrans.position);
            Shader.SetGlobalMatrix("camera_ToWorld", camera3d.unityCamera.cameraToWorldMatrix);
        }

    }

    public class Camera3D
    {
        public GameObject goCamera;
        protected Vector3 _position;
        public Quaternion _rotation;
        public Camera unityCamera;

        public bool scrollCaptured;

        public float fScreenWidth;
        public float fScreenHeight;

        public float focusDistance;

        protected Transform transform;

        /// <summary>
        /// Creates nothing, so goCamera, transform and unityCamera stay null. The position and
        /// rotation setters then only store values because they check transform.
        /// </summary>
        public Camera3D(bool skip) { }

        public Camera3D()
        {
            goCamera = new GameObject("camera");
            transform = goCamera.transform;
            // transform is assigned just above, so this setter already moves the new GameObject.
            position = new Vector3(0, 0, 0);
            rotation = Quaternion.identity;

            unityCamera = (Camera)goCamera.AddComponent(typeof(Camera));
            unityCamera.cullingMask = 1535;
            unityCamera.clearFlags = CameraClearFlags.Skybox;
            unityCamera.nearClipPlane = .05f;
            // An eventMask of zero stops this camera from sending mouse events to any layer.
            unityCamera.eventMask = 0;

            // Screen size is captured once at construction and is not refreshed by the code here.
            fScreenWidth = unityCamera.pixelWidth;
            fScreenHeight = unityCamera.pixelHeight;
        }

        public Vector3 position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                if (transform != null)
                {
                    transform.position = _position;
                }
            }
        }

        /// <summary>
        /// Setter only; the stored value stays readable through the public _rotation field.
        /// </summary>
        public Quaternion rotation
        {
            set
            {
                _rotation = value;
                if (transform != null)
                {
                    transform.rotation = _rotation;
                }
            }
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Включает камеру
        /// </summary>
        public virtual void Activate()
        {
            goCamera.SetActive(true);
        }

        /// <summary>
        /// Отключаем камеру
        /// </summary>
        public virtual void Deactivate()
        {
            goCamera.SetActive(false);
        }

        public bool removed { get; private set; }
        public virtual void Remove()
        {
            // A second Remove reports an error and throws. After a successful call the GameObject
            // is destroyed and the references are cleared, so the object cannot be reused.
            if (this.removed)
            {
                DevTools.Report("Camera already removed", " CameraType: " + this.ToString(), ReportLevel.error);
                throw new Exception("Camera already removed");
            }
            this.removed = true;
            
            if (screenTexture != null)
            {
                RenderTexture.ReleaseTemporary(screenTexture);
                screenTexture = null;
            }

            UnityEngine.Object.Destroy( goCamera );
            goCamera = null;
            transform = null;
        }

        protected RenderTexture screenTexture;
        private bool _renderingFrized;

        public bool renderingFrized
        {
            get { return _renderingFrized; }
        }
        /// <summary>
        /// Nesting counter. Only the first capture renders; nested calls return the same texture.
        /// Each capture must be paired with a ContinueRendering call, and only the call that brings
        /// the count back to zero restores normal rendering.
        /// </summary>
        protected int captureScreenDeep = 0;
        public virtual RenderTexture CaptureScreenAndStopRendering(int downScale = 0)
        {
            captureScreenDeep ++;
            if(captureScreenDeep != 1)
            {
                return this.screenTexture;
            }
            if (screenTexture != null)
            {
                RenderTexture.ReleaseTemporary(screenTexture); 
                screenTexture = null;
            }
            // downScale halves the size per step: a 1920×1080 screen with downScale 1 gives
            // 960×540. The texture gets a 16-bit depth buffer.
            this.screenTexture = RenderTexture.GetTemporary(
                Screen.width >> downScale,
                Screen.height >> downScale,
                16,
                RenderTextureFormat.ARGB32);

            RenderTexture prev = RenderTexture.active;

            this.unityCamera.targetTexture = this.screenTexture;
            // Disabling the camera stops its automatic per-frame rendering. Render() then draws
            // one frame into the texture by hand, and the target is cleared afterwards.
            this.unityCamera.enabled = false;
            this.unityCamera.Render();
            this.unityCamera.targetTexture = null;
            _renderingFrized = true;

            return screenTexture;
        }
        public virtual void ContinueRendering()
        {
            this.captureScreenDeep -- ;
            // Example: after two captures, the first ContinueRendering leaves the count at 1 and
            // returns; the second releases the texture and re-enables the camera.
            if(captureScreenDeep != 0)
            {
                return;
            }
            if(screenTexture != null)
            {
                RenderTexture.ReleaseTemporary(screenTexture);
                screenTexture = null;
            }
            _renderingFrized = false;
            this.unityCamera.enabled = true;
        }
    }

    public class MainGameCamera : Camera3D
    {
        #region 
        private int lastQualitiversion;

        AudioListener listener;
        public static MainGameCamera active;

        public MainGameCamera()
          : base()
        {
            var behavior = goCamera.AddComponent<CameraBehaveor>();
            behavior.camera3d = this;
            behavior.camTrans = goCamera.transform;

            goCamera.AddComponent<FlareLayer>();
            
            // The listener starts disabled and is switched on only between Activate and
            // Deactivate.
            listener = goCamera.AddComponent<AudioListener>();
            listener.enabled = false;

            // Adds layer 14 on top of the mask set by the base constructor.
            unityCamera.cullingMask = unityCamera.cullingMask | (1 << 14);
            // Opaque objects are drawn without being sorted by camera distance.
            unityCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
        }

        public override void Activate()
        {
            base.Activate();
            listener.enabled = true;
            // Holds the most recently activated main camera. Deactivate does not clear it.
            active = this;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            listener.enabled = false;
        }

        #region
        public override void Update()
        {
            base.Update();
        }
        #endregion

        #endregion
    }
	
	public class CameraController {
		protected float _fov = 60;
        public bool enabled = true;

        protected Camera3D _camera;
        public virtual Camera3D camera {
            get 
            {
                return _camera;
            }
            // The value must be non-null and have a unityCamera, because the stored field of view
            // is applied to it at once.
            set
            {
                _camera = value;
                value.unityCamera.fieldOfView = _fov;
            }
        }

        public virtual float fov
        {
            set
            {
				// Unity's overloaded bool test treats a destroyed Camera as false, so this throws
				// after the attached camera has been removed.
				if(!_camera.unityCamera){
					throw new Exception("Attached to controller camera was deleted");
				}
                _camera.unityCamera.fieldOfView = _fov = value;
            }
        }
        public virtual void SetActive(bool active) { }
        public virtual void Update() { }
    }
	
	public class CC_FixedCamera : CameraController {
		/// <summary>
		/// Starts true, so the first Update pushes the stored position and rotation to the camera
		/// even if neither was set.
		/// </summary>
		bool needUpdate = true;
		
		Vector3 _position;
		Quaternion _rotation;

        public Vector3 position
        {
            set
            {
                UnityEngine.Debug.Log("двигаем камеру");
                _position = value;
                needUpdate = true;
            }
            get
            {
                return _position;
            }
        }

        public Quaternion rotation
        {
            set
            {
                UnityEngine.Debug.Log("Крутим камеру");
                _rotation = value;
                needUpdate = true;
            }
            get
            {
                return _rotation;
            }
        }

        public override void Update()
        {
            base.Update();
            // The camera is touched only after a setter has changed something, and a camera must
            // be assigned by then.
            if(needUpdate == true){
                camera.position = _position;
                camera.rotation = _rotation;
                needUpdate = false;
            }
        }
    }
    #endregion
}
