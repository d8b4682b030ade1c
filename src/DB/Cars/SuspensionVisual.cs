/*
 * Builds and animates the visual parts of one wheel under a holder object parented to the car's
 * mass center. The parts are a painted disk loaded through a WheelDisk, a tire from its own bundle
 * with a generated material, and a brake model. LoadModel loads the disk, and the disk's ready
 * callback positions it and sets up its blur child before loading the tire and brakes. Only then
 * are onModelReady raised and the wheel's mask reported to the car. SetPhysData is then fed the
 * spin angle, angular speed and penetration to rotate disk and tire, drive the tire shader and
 * switch the disk's blur stages, while invert mirrors each part for the other side.
 */
using LanteTra;
using UnityEngine;

namespace DB.Cars
{
    public class SuspensionVisual
    {
        private Car car;
        GameObject holder;
		public readonly Transform holderTransform;

        GameObject tire;
		private WheelDisk disk;
        GameObject brakes;
        Transform diskTransform;
        Transform tireTransform;
        GameObject diskBlur;
        GameObject diskHide;

		Material tireMaterial;
		Material blurMaterial; 

		private float diskRadius;
		private float wheelRadius;
		private float width;
		bool invert;
		/// <summary>
		/// Holds 0, 1 or 2 and selects which of the disk's blur and hide children are active.
		/// </summary>
		int blurStage;
		Paint paint;
		int mask;
		/// <summary>
		/// x is the disk radius relative to baseInnerRadius and y is the width relative to 0.24.
		/// The vector is passed to the paint and blur materials as db_wheelData.
		/// </summary>
		public Vector4 wheelData;
		 private int _wheelModel;
		 const float baseInnerRadius = 0.2f;
		 const float baseOuterRadius = 0.266f;
		 const float baseTyreheight = 0.066f;
		 private bool removed;



		public SuspensionVisual(Car car, int model, bool invert, WheelParams wheelParam, Paint paint, int mask)
		{
            this.car = car;
            holder = new GameObject("wheel");
				holderTransform = holder.transform;
				holderTransform.parent = this.car.massCenterTransform;
				diskRadius = wheelParam.radius;
				// The outer radius includes the tyre, so radius 0.2 with tyreHeight 0.066 gives
				// 0.266.
				wheelRadius = wheelParam.radius + wheelParam.tyreHeight;
				width = wheelParam.width;
				this.invert = invert;
				this.paint = paint;
				this.mask = mask;
				wheelData = new Vector4();
				_wheelModel = model;

        }

        public event System.Action<SuspensionVisual> onModelReady;

        public void SetBrakes()
        {
        }

        /// <summary>
        /// Needs the tire callback to have run first, because the brakes and tire are created
        /// there.
        /// </summary>
        public void Hide()
        {
            disk.Hide();
            brakes.SetActive(false);
            tire.SetActive(false);
        }
        public void Show()
        {
            disk.Show();
            brakes.SetActive(true);
            tire.SetActive(true);
        }

        /// <summary>
        /// A removed wheel ignores a late disk callback and loads no tire. Example: radius 0.2 and
        /// width 0.24 give wheelData (1, 1). Inverted wheels skip writing the vector into the
        /// shared paint material.
        /// </summary>
        public void LoadModel()
        {
            if (removed)
            {
                return;
            }
            disk = new WheelDisk(car, paint);
				disk.onReady = delegate()
				{
					if (removed)
					{
						return;
					}
					ProcessLoadedDisk();
					LoadTireModel();
				};
				wheelData.x = diskRadius/baseInnerRadius;
				wheelData.y = width/0.24f;
				if (!invert)
				{
					paint.material.SetVector("db_wheelData",wheelData);
				}
				var assemblyId = "whl_" + _wheelModel;
				disk.LoadAsset(assemblyId);
			}
            /// <summary>
            /// Swaps the disk model and returns the previous disk object to the caller, or null
            /// when the id is unchanged. The replacement onReady only positions the new disk and
            /// raises onModelReady; tire, brakes and the car's mask report stay as they were.
            /// </summary>
            public GameObject ReloadDisk(int diskId)
			{
				
				if(diskId == _wheelModel)
				{
					return null;
				}
				_wheelModel = diskId;
				GameObject oldDisk =  disk.ReleaseBody();
				
				disk.onReady = delegate()
				{
					ProcessLoadedDisk();
					if(onModelReady != null)
					{
						onModelReady(this);
					}
				};
				var assemblyId = "whl_" + _wheelModel;
				disk.LoadAsset(assemblyId);
				return oldDisk;
            }
            /// <summary>
            /// Affects only disks loaded afterwards; renderers already prepared keep their
            /// materials.
            /// </summary>
            public void ChangePaint(Paint newPaint)
            {
                paint = newPaint;
                disk.paint = newPaint;
            }
            public GameObject GetDiskGO()
            {
                return disk.gameObject;
            }
            
            /// <summary>
            /// On inverted wheels the disk is mirrored on x so that one model serves both sides.
            /// </summary>
            void ProcessLoadedDisk()
            {
			    diskTransform = disk.gameObject.transform;
				diskTransform.parent = holderTransform;
				diskTransform.localPosition = Vector3.zero;
				diskTransform.localRotation = Quaternion.identity;
                if (invert)
                {
                    diskTransform.localScale = new Vector3(-1, 1, 1);
                }

                ApplayDiskTransform(disk.gameObject, disk.activeBundle);
            }

            /// <summary>
            /// Disk and tire get the same rotation so they spin together. Speed is taken as
            /// absolute: above 12 gives stage 1 and above 24 gives stage 2, so -30 turns blur on
            /// and hide off. The method returns before touching the blur objects until the tire
            /// material exists, and by that time ApplayDiskTransform has found them. Tire speed is
            /// the speed divided by 1.2 and capped at 1, so 0.6 gives 0.5.
            /// </summary>
            public void SetPhysData(float angle, float angularVel,float penetration)
            {
                var rot = Quaternion.Euler(angle*57.23f,0,0);

                if (diskTransform != null)
                { 
                    diskTransform.localRotation = rot;
                }
                if (tireTransform != null)
                {
                    tireTransform.localRotation = rot;
                }

                //update stage
                if(angularVel<0)
                    angularVel = -angularVel;
                int newStage = 0;
                if(angularVel>12f)
                    newStage = 1;
                if(angularVel>24f)
                    newStage = 2;
                
                // tire data
                if(tireMaterial == null)
                    return;
                
                var tireSpeed = angularVel/1.2f;
                if(tireSpeed>1)
                    tireSpeed = 1;
                
                tireMaterial.SetFloat("_rotationSpeed",tireSpeed);
                tireMaterial.SetFloat("_penetrate",penetration);
                // The up direction expressed in the rotated wheel's frame.
                tireMaterial.SetVector("contactNormalout", Quaternion.Inverse(rot)*Vector3.up	);
                tireMaterial.SetFloat("_rotationSpeed",tireSpeed);	
                tireMaterial.SetFloat("_width", width/0.24f);	

                if (blurStage != newStage)
                {
                    blurStage = newStage;
                    switch (blurStage)
                    {
                        case 0:
                            diskHide.SetActive(true);
                            diskBlur.SetActive(false);
                            break;
                        case 1:
                            diskBlur.SetActive(true);
                            diskHide.SetActive(true);
                            break;
                        case 2:
                            diskBlur.SetActive(true);
                            diskHide.SetActive(false);
                            break;
                    }
                }
            }

            /// <summary>
            /// Everything after the bundle arrives runs in the callback, including the ready event
            /// and SubpartLoaded. The tire gets its own material, which Remove destroys. The tire
            /// sits 0.005 and the brakes 0.03 on opposite sides of the holder along x, and both are
            /// mirrored on inverted wheels.
            /// </summary>
            void LoadTireModel()
            {
				BundleManager.LoadBundle("tire/1_tire", "1_tire", delegate(BundleDescription bundle)
				{
					tire = Object.Instantiate(bundle.mainAsset) as GameObject;
					tire.layer = 14;
					Renderer rend = tire.GetComponent<Renderer>();
					rend.useLightProbes = true;
				
				    tireMaterial = new Material(Shader.Find("cars/tire"));
					rend.sharedMaterial = tireMaterial;
				
					// texture
					tireMaterial.SetTexture("_Cube", paint._cubemap);
					if (invert)
					{
						tireMaterial.SetTexture("_LightOclusion", Resources.Load("texture/wheelLight_right") as Texture);
					}
					else
					{
						tireMaterial.SetTexture("_LightOclusion", Resources.Load("texture/wheelLight_left") as Texture);
					}
				
					tireMaterial.SetTexture("_defuseText", bundle.GetObject<Texture2D>("def"));
					tireMaterial.SetTexture("_defuseBlur", bundle.GetObject<Texture2D>("def_blur"));
					tireMaterial.SetFloat("_rad", wheelRadius);
					// The tyre height passed to the shader is the outer radius minus the disk
					// radius.
					tireMaterial.SetFloat("_tyreHeight", wheelRadius - diskRadius);
				
					tireTransform = tire.transform;
					tireTransform.parent = holderTransform;
					tireTransform.localPosition = Vector3.zero + Vector3.right*(invert ? 0.005f : -0.005f);
					tireTransform.localRotation = Quaternion.identity;
                    if (invert)
                    {
                        tireTransform.localScale = new Vector3(-1, 1, 1);
                    }
				
					brakes = Object.Instantiate(Resources.Load("models/brakes")) as GameObject;
					Transform btrans = brakes.transform;
					btrans.parent = holderTransform;
					btrans.localPosition = Vector3.zero + Vector3.right*(invert ? -0.03f : 0.03f);
					btrans.localRotation = Quaternion.identity;
                    if (invert)
                    {
                        btrans.localScale = new Vector3(-1, 1.2f, 1.2f);
                    }
                    else
                    {
                        btrans.localScale = new Vector3(1, 1.2f, 1.2f);
                    }

                    if (onModelReady != null)
                    {
                        onModelReady(this);
                    }
                    car.SubpartLoaded(mask);
				}, false);			
           }

		/// <summary>
		/// The disk model must have children named blur and hide. The blur renderer gets a copy of
		/// the disk paint material drawn 10 queue steps later with alpha blending. The copy also
		/// gets the wheel keywords, the bundle's texture and mask and the current wheelData. Blur
		/// starts hidden, which matches blurStage 0.
		/// </summary>
		public void ApplayDiskTransform(GameObject diskGO, BundleDescription asset)
		{
			diskBlur = diskGO.transform.Find("blur").gameObject;
			diskHide = diskGO.transform.Find("hide").gameObject;
			
			Material mat = Object.Instantiate(disk.paint.material);
			mat.renderQueue = mat.renderQueue + 10;
			mat.SetInt("_MySrcMode", 5);//sourceBlend
			//4 - one minus destcolor
			//5 - srcalpha
			//10 - oneminusscralpha
			mat.SetInt("_MyDstMode", 10);
			mat.SetTexture("_v1", asset.GetObject<Texture>("texture"));
			mat.SetTexture("_Mask", asset.GetObject<Texture>("mask"));
			mat.shaderKeywords = new string[] { "PAINT_MASK_ON", "PAINT_WHEEL_ON" };
			mat.SetVector("db_wheelData", wheelData);
			blurMaterial = mat;
			Renderer rend = diskBlur.GetComponent<Renderer>();
			rend.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
			rend.material = mat;
			diskBlur.SetActive(false);
		}
        /// <summary>
        /// Setting removed stops a pending disk callback from going on; the two destroyed materials
        /// are the ones created for this wheel.
        /// </summary>
        public void Remove()
        {
            removed = true;
            MonoBehaviour.Destroy(blurMaterial); 
            MonoBehaviour.Destroy(tireMaterial);
        }
    }
}
