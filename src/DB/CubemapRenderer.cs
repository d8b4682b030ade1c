/*
 * Owns a hidden GameObject whose disabled camera renders into a cube RenderTexture used as a car's
 * reflection. Because the camera is disabled, it draws only when Render is called. Enable
 * allocates the texture, sized by update type. For constatnly and automate, Enable also registers
 * an updater that re-renders on a timer, while manual leaves rendering to callers. Disable
 * unregisters the updater and destroys the texture, and Remove also destroys the GameObject.
 */
using System;
using UnityEngine;
using LanteTra;

namespace DB
{
	public class CubemapRenderer
	{
		private bool enabled;

		private UpdatableObject updater;

		public CubemapRenderer(CubemapUpdateType updateType)
		{
			this.updateType = updateType;
			
			holder = new GameObject ("Cubemap Renderer");
			unityCamera = holder.AddComponent<Camera>();
			unityCamera.enabled = false;
			unityCamera.eventMask = 0;
			unityCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
			unityCamera.clearFlags = CameraClearFlags.SolidColor;
			//Make inivsible backround to save skybox
			unityCamera.backgroundColor = new Color (0, 0, 0, 0);
			enabled = false;
		}

		private RenderTexture _cubemap;

		private Camera unityCamera;

		private GameObject holder;

		private CubemapUpdateType updateType;

		public RenderTexture cubemap
		{
			get { return _cubemap; }
		}

		public void SetlayerMask(int layerMask)
		{
			unityCamera.cullingMask = layerMask;
		}

		/// <summary>
		/// Passes the texture that exists at this moment, so call it after Enable. Each Enable
		/// makes a new texture, which the car receives only if this is called again.
		/// </summary>
		public void AttachToCar(Cars.Car car)
		{
			car.SetReflection (_cubemap, true);
			
			Transform transform = holder.transform;
			transform.parent = car.massCenterTransform;
			transform.localRotation = Quaternion.identity;
			transform.localPosition = new Vector3 (0, 0.4F, 0);
		}

		public void SetAnchorPosition(Vector3 pos)
		{
			holder.transform.position = pos;
		}

		public void Detach()
		{
			holder.transform.parent = null;
		}

		/// <summary>
		/// Repeated Enable calls are ignored; the updater is created once and reused.
		/// </summary>
		public void Enable()
		{
			if (enabled)
				return;

			enabled = true;

			switch(updateType)
			{
			
			case CubemapUpdateType.constatnly:
				_cubemap = new RenderTexture(128, 128, 24);
				
				if(updater == null)
					updater = new UpdatableObject (Update);

				LanteTra.Application.RegisterUpdatableObject(updater);
			break;
				
			case CubemapUpdateType.automate:
				_cubemap = new RenderTexture(64, 64, 16);
				
				if(updater == null)
					updater = new UpdatableObject (Update);
				
				LanteTra.Application.RegisterUpdatableObject(updater);
			break;
			case CubemapUpdateType.manual:
				_cubemap = new RenderTexture(256, 256, 24);
			break;

			}
		
			// The cube dimension is set after creation and before any render.
			_cubemap.dimension = UnityEngine.Rendering.TextureDimension.Cube;
		}

		public void Disable()
		{
			if (!enabled)
				return;

			enabled = false;
			
			if(updater != null)
				LanteTra.Application.RemoveUpdatableObject (updater);

			UnityEngine.Object.Destroy (_cubemap);
		}
		
		private float delay;
		private int lastRenderFrame;
		private bool odd;
		
		/// <summary>
		/// When the countdown runs out, it passes two face masks to RenderToCubemap in turn. It
		/// then resets the countdown, 0.07 for automate or 0.03 for constatnly, and records the
		/// frame.
		/// </summary>
		private void Update(float dT)
		{
			delay -= dT;
			int dF = Time.frameCount - 3 + lastRenderFrame;
			// Capped at 0, so the threshold dF * 0.05 is never positive.
			if (dF > 0)
				dF = 0;
			
			if (delay <= dF * 0.05f) {
				odd = !odd;
				if (odd)
					Render (3);
				else
					Render (52);
				
				
				if (updateType == CubemapUpdateType.automate)
					delay = 0.07f;
				if (updateType == CubemapUpdateType.constatnly)
					delay = 0.03f;
				
				lastRenderFrame = Time.frameCount;
			}
		}
		
		/// <summary>
		/// Renders all faces; manual mode depends on callers for this.
		/// </summary>
		public void Render()
		{
			unityCamera.RenderToCubemap (_cubemap);
		}
		
		public void Render(int mask)
		{
			unityCamera.RenderToCubemap (_cubemap, mask);
		}

		public void Remove()
		{
			Disable ();
			UnityEngine.Object.Destroy (holder);
		}
	}
}
