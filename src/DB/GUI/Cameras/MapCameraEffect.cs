/*
 * Renders the city map into an offscreen target, then adds a blurred bloom from layer 15 on top.
 * The gather camera draws nothing; it exists so its CitiMap_Gather_Effect calls FinalGather after
 * it renders, and the disabled effect camera is rendered by hand inside FinalGather. Activate and
 * Deactivate create and destroy the render textures, and the capture calls redirect the composite
 * into mainTarget while counting nested requests.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra.Tools.Unity;

namespace DB
{
	namespace GUI
	{
		namespace Cameras
		{
			public class MapCameraEffect : MainGameCamera 
			{

				private CitiMap_Gather_Effect dofEffect;
				
				private RenderTexture mainTarget;
				private RenderTexture blumTexture;
				
				private Camera gatherCamera;
				private Camera effectCamera;
				
				private Material bloomBlurPass;
				
				private bool texturesInited = false;

				public MapCameraEffect() : base()
				{
					
					unityCamera.farClipPlane = 610;
					
					GameObject gatherCameraGO = new GameObject("gatherCamera");
					gatherCameraGO.transform.parent = goCamera.transform;
					gatherCameraGO.transform.localPosition = Vector3.zero;
					gatherCameraGO.transform.localRotation = Quaternion.identity;
					dofEffect = gatherCameraGO.AddComponent<CitiMap_Gather_Effect>();
					dofEffect.cityMapCamera = this;
					gatherCamera = (Camera)gatherCameraGO.AddComponent(typeof(Camera));
					// Culling mask 0 and no clear mean this camera draws nothing; only its
					// OnPostRender hook matters.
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
					// Disabled so it renders only when FinalGather calls Render.
					effectCamera.enabled = false;
					effectCamera.eventMask = 0;
					
					effectCameraGO.AddComponent<FlareLayer>();

					InitTextures();

					bloomBlurPass = new Material(Shader.Find("DB/CityMap/bloomBlur"));

					// One texel step of the bloom texture, e.g. 1/960 for a 1920-pixel-wide
					// screen.
					bloomBlurPass.SetFloat("_uStep",1.0f/blumTexture.width);
					bloomBlurPass.SetFloat("_vStep",1.0f/blumTexture.height);

					effectCamera.clearFlags = CameraClearFlags.SolidColor;
					effectCamera.backgroundColor = Color.black;

				}

				public override void Activate ()
				{
					base.Activate ();

					if(!texturesInited)
						InitTextures();
				}
				
				public override void Deactivate ()
				{
					base.Deactivate ();
					
					RelieasTexture();
				}
				
				private void InitTextures()
				{
					
					mainTarget = new RenderTexture(Screen.width, Screen.height, 24);
					mainTarget.name = "cameraTarget";
					
					unityCamera.targetTexture = mainTarget;
					
					
					// Half resolution: a 1920x1080 screen gives a 960x540 bloom texture.
					blumTexture = new RenderTexture(Screen.width >> 1, Screen.height >> 1, 0, RenderTextureFormat.ARGB32);
					blumTexture.filterMode = FilterMode.Bilinear;

					texturesInited = true;

						Debug.Log("Инициализируем текстурки");
				}
				
				private void RelieasTexture()
				{
					Debug.Log("релизим текстурки");
					// The camera is detached from its target before the textures are destroyed.
					unityCamera.targetTexture = null;
					Object.Destroy(mainTarget);
					Object.Destroy(blumTexture);
					
					texturesInited = false;
				}

				public override RenderTexture CaptureScreenAndStopRendering (int downScale = 0)
				{
					
					// Only the outermost capture renders; nested calls return the same texture and
					// are undone by matching ContinueRendering calls.
					if(captureScreenDeep++ != 0)
					{
						return mainTarget;
					}

					unityCamera.enabled = false;
					gatherCamera.enabled = false;

					gatherTarget = mainTarget;
					
					// Rendering the gather camera triggers FinalGather, which with gatherTarget
					// equal to mainTarget composites the bloom straight into mainTarget.
					unityCamera.Render();
					gatherCamera.Render();

					return mainTarget;
				}

				public override void ContinueRendering()
				{
					captureScreenDeep --;
					if(captureScreenDeep != 0)
					{
						return;
					}
					
					unityCamera.enabled = true;
					gatherCamera.enabled = true;
					gatherTarget = null;
				}

				RenderTexture gatherTarget;

				public void FinalGather()
				{

					// gatherTarget is null outside captures, so the blit copies the frame to the
					// screen; during a capture the copy is skipped.
					if(mainTarget != gatherTarget)
						Graphics.Blit(mainTarget, gatherTarget);
					effectCamera.targetTexture = blumTexture;
					effectCamera.cullingMask = 1<<15;
					
					effectCamera.Render();
					
					RenderTexture tmp = RenderTexture.GetTemporary(blumTexture.width, blumTexture.height);
					
					tmp.filterMode = FilterMode.Bilinear;
					
					bloomBlurPass.SetTexture("_blendText",blumTexture);
					
					// Four rounds of two passes: pass 0 reads blumTexture into tmp, pass 1 reads
					// tmp back, each through _blendText because Blit gets a null source.
					for(int i=0; i<4; i++)
					{
						Graphics.Blit(null, tmp, bloomBlurPass, 0);
						bloomBlurPass.SetTexture("_blendText",tmp);
						
						Graphics.Blit(null, blumTexture, bloomBlurPass, 1);
						bloomBlurPass.SetTexture("_blendText",blumTexture);
					}
					
					RenderTexture.ReleaseTemporary(tmp);
					
					LanteTra.Images.Filter.AdditiveBlend.Applay(blumTexture, gatherTarget);
				}

				public override void Update ()
				{
					base.Update ();
				
				}
				
				
			}
		}
	}
}
