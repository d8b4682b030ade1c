/*
 * Provides the base cockpit controller for a car, plus a static factory that picks a
 * model-specific subclass from the car prefab's model id. Unknown models get a warning and a plain
 * base controller. The four cockpit shaders are looked up once in the static constructor and
 * shared by every instance. The material and shift lamp fields start null, and Update and Remove
 * check each one for null, so a controller that never sets them does nothing in those calls.
 * SetCar must run before anything that uses the cockpit transform or the physics reference.
 */
using UnityEngine;
using System.Collections.Generic;
using DB.Physic.Car;
using LanteTra.Develop;

namespace DB.Cars.Cockpit
{
	public class CockpitController
	{	 
		/// <summary>
		/// Runs once, before the type is first used. Unity's Shader.Find returns null when a shader
		/// name is not found or not included in the build.
		/// </summary>
		static CockpitController()
		{
			cockpit_base_shader = Shader.Find("cars/cockpit/baseShader");
			cockpit_illum_opacue = Shader.Find("cars/cockpit/illum_opacue");
			cockpit_illum_alpha = Shader.Find("cars/cockpit/illum_alpha");
			cockpit_flatMirror = Shader.Find("cars/cockpitMirror");
		}

		/// <summary>
		/// Protected, so outside code gets instances only through CreateCockpit.
		/// </summary>
		protected CockpitController(Car car){
			this.car = car;
		}

		#region protected

		protected Material cocpitMaterial;
		protected Material steerMaterial;
		protected Material dashboardMaterial;
		protected Material arrowMaterial;
		protected Material mirrorMaterial;

		protected static Shader cockpit_base_shader;
		protected static Shader cockpit_illum_opacue;
		protected static Shader cockpit_illum_alpha;
		protected static Shader cockpit_flatMirror;

		public readonly Car car;
		protected ShiftLamp shiftLamp;
		protected Transform cocpitTransform;
		protected CarPhysic phisics;

		#endregion
	
		/// <summary>
		/// Stores the cockpit model's transform and the physics object for later per-frame use. It
		/// is virtual so subclasses can add their own setup on top.
		/// </summary>
		public virtual void SetCar(BodyObject cockpitModel, CarPhysic phisics)
		{
			this.cocpitTransform = cockpitModel.gameObject.transform;
			this.phisics=phisics;
		}

		/// <summary>
		/// Only the mirror material receives the cubemap, through its "_Cube" property. If no
		/// mirror material is set, the call does nothing.
		/// </summary>
		public virtual void SetReflection(Texture cubemap)
		{
			if (mirrorMaterial != null)
			{
				mirrorMaterial.SetTexture("_Cube", cubemap);
			}
		}

		/// <summary>
		/// Assigns sharedMaterial, so all the given objects use this one material instance instead
		/// of per-renderer copies. Objects without a Renderer are skipped.
		/// </summary>
		protected void SetCockpitMaterial(Material mat, params GameObject[] objects)
		{
			foreach (GameObject obj in objects)
            {
                Renderer r = obj.GetComponent<Renderer>();
				if (r != null)
				{
					r.sharedMaterial = mat;
				}
			}
		}

		public virtual void Update()
		{
			if (shiftLamp != null)
				shiftLamp.Update();
		}

		/// <summary>
		/// Destroys only the per-instance materials. The static shaders are shared across
		/// controllers and are left alone.
		/// </summary>
		public virtual void Remove()
		{
			if (cocpitMaterial != null)
				GameObject.Destroy(cocpitMaterial);
			if (dashboardMaterial != null)
				GameObject.Destroy(dashboardMaterial);
			if (arrowMaterial != null)
				GameObject.Destroy(arrowMaterial);
			if (steerMaterial != null)
				GameObject.Destroy(steerMaterial);
			if (mirrorMaterial != null)
				GameObject.Destroy(mirrorMaterial);

			if (shiftLamp != null)
				shiftLamp.Remove();
		}

		/// <summary>
		/// For example, a model of NISSAN_240SX yields a Nissan_240_SX controller. A model with no
		/// case falls to default and gets a base CockpitController, so this method never returns
		/// null.
		/// </summary>
		public static CockpitController CreateCockpit(Car car)
		{
			CockpitController result = null;
			switch (car.prefab.model)
			{
				case ModelsID.NISSAN_240SX:
					result = new Nissan_240_SX(car);
					break;

				case ModelsID.BMW_M3:
					result = new BMW_M3(car);
					break;
				case ModelsID.TOYOTA_GT86:
					result = new ToyotaGT86(car);
					break;
				case ModelsID.BMW_M3E30:
					result = new BMW_M3E30(car);
					break;
				case ModelsID.TOYOTA_ALLTEZA:
					result = new TototaAlteza(car);
					break;
				case ModelsID.CHEVY_COBALT:
					result = new Chevy_Cobalt(car);
					break;
                case ModelsID.TOYOTA_CELICA:
                    result = new Toyota_Celica(car);
                    break;
                case ModelsID.NISSAN_SILVIA:
                    result = new Nissan_Silvia_S15(car);
                    break;
                case ModelsID.MAZDA_RX7:
                    result = new Mazda_Rx7(car);
                    break;
                case ModelsID.HYUNDAI_GENESIS:
                    result = new HundayGenesis(car);
                    break;
                case ModelsID.HONDA_INTEGRA:
                    result = new Honda_Integra(car);
                    break;
                case ModelsID.TOYOTA_SUPRA:
                    result = new Toyota_Supra(car);
                    break;
                case ModelsID.__USELESS__NISSAN_SKYLINE_R34_PREMIUM:
                    result = new NissanSkyline_R34(car);
                    break;
                case ModelsID.__USELESS__NISSAN_350:
                    result = new Nissan_350z(car);
                    break;
                default:
					DevTools.Report("Cockpit not found for " + car.prefab.model, string.Empty, LanteTra.Develop.ReportLevel.warning);
					result = new CockpitController(car);
					break;
			}
			return result;
		}
	  }
}
