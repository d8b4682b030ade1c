using UnityEngine;
using LanteTra.UI;
using LanteTra.Tools.Unity;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class GarageEffectCamera : MainGameCamera 
			{

				private Garage_Gather_Effect dofEffect;
				
				private RenderTexture mainTarget;
				private RenderTexture blumTexture;
				
				private Texture2D dirtTexture;
				
				private Camera gatherCamera;
				private Camera effectCamera;

				private bool texturesInited = false;

				public GarageEffectCamera() : base()
				{

					unityCamera.farClipPlane = 610;

					GameObject gatherCameraGO = new GameObject("gatherCamera");
					gatherCameraGO.transform.parent = goCamera.transform;
					gatherCameraGO.transform.localPosition = Vector3.zero;
					gatherCameraGO.transform.localRotation = Quaternion.identity;
					dofEffect = gatherCameraGO.AddComponent<Garage_Gather_Effect>();
					dofEffect.garageCamera = this;
					gatherCamera = (Camera)gatherCameraGO.AddComponent(typeof(Camera));
					gatherCamera.cullingMask = 0;
					gatherCamera.clearFlags = CameraClearFlags.Nothing;
					gatherCamera.nearClipPlane = 0.05f;
					gatherCamera.eventMask = 0;

					GameObject effectCameraGO = new GameObject("effectCamera");
					effectCameraGO.transform.parent = goCamera.transform;
					effectCameraGO.transform.localPosition = Vector3.zero;
					effectCameraGO.transform.localRotation = Quaternion.identity;
					effectCamera = (Camera)effectCameraGO.AddComponent(typeof(Camera));
					effectCamera.cullingMask = 0;
					effectCamera.clearFlags = CameraClearFlags.Nothing;
					effectCamera.nearClipPlane = 0.05f;
					effectCamera.enabled = false;
					effectCamera.eventMask = 0;

					effectCameraGO.AddComponent<FlareLayer>();

					InitTextures();

					dirtTexture = Resources.Load<Texture2D>("lensDirt");
				}

				public override void Activate ()
				{
					base.Activate ();

					#if UNITY_WEBGL
					return;
					#endif

					if(!texturesInited)
						InitTextures();
				}

				public override void Deactivate ()
				{
					base.Deactivate ();
					#if UNITY_WEBGL
					return;
					#endif
					RelieasTexture();
				}

				private void InitTextures()
				{

					mainTarget = new RenderTexture(Screen.width, Screen.height, 24);
					mainTarget.name = "cameraTarget";
					
					if(mainTarget.width < 1400)
					{
						mainTarget.antiAliasing = 2;
						blumTexture = new RenderTexture(Screen.width >> 2, Screen.height >> 2, 0, RenderTextureFormat.ARGB32);
					}
					else
					{
						blumTexture = new RenderTexture(Screen.width >> 3, Screen.height >> 3, 0, RenderTextureFormat.ARGB32);
					}
					
					blumTexture.name = "blum texture";
					
					unityCamera.targetTexture = mainTarget;
					
					texturesInited = true;
				}

				private void RelieasTexture()
				{
					unityCamera.targetTexture = null;
					Object.Destroy(mainTarget);
					Object.Destroy(blumTexture);
					
					texturesInited = false;
				}

				public override RenderTexture CaptureScreenAndStopRendering(int downScale = 0)
				{
					unityCamera.enabled = false;
					gatherCamera.enabled = false;

					gatherTarget = mainTarget;

					unityCamera.Render();
					gatherCamera.Render();

					return mainTarget;
				}

				public override void ContinueRendering()
				{
					base.ContinueRendering();
					unityCamera.enabled = true;
					gatherCamera.enabled = true;
					gatherTarget = null;
				}

				RenderTexture gatherTarget;

				public void FinalGather()
				{
					if(mainTarget != gatherTarget)
						Graphics.Blit(mainTarget, gatherTarget);
					effectCamera.targetTexture = blumTexture;
					effectCamera.cullingMask = 1<<15;
					effectCamera.clearFlags = CameraClearFlags.SolidColor;
					effectCamera.backgroundColor = new Color(0, 0, 0, 0);
					effectCamera.Render();
					
					LanteTra.Images.Filter.LensBloom.Applay(dirtTexture, blumTexture, gatherTarget);
				}
				
				public override void Update ()
				{
					base.Update ();
				
				}


			}
		}
	}
}
