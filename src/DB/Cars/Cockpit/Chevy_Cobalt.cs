/*
 * Animates and dresses the cockpit of one car model. The constructor fixes a hand-set pivot axis
 * and tilt and creates the shift lamp. SetCar looks up the needles, gives each cockpit mesh its
 * own material built from bundle textures, and positions the lamp. Update then rotates both
 * needles from RPM and forward velocity, using the transforms SetCar found. Remove destroys the
 * extra deflector material after the base cleanup.
 */
using DB.Physic.Car;
using UnityEngine;

namespace DB.Cars.Cockpit
{
	public class Chevy_Cobalt : CockpitController
	{
		/// <summary>
		/// Hand-set pivot, normalized in the constructor, so AngleAxis turns by exactly the given
		/// degrees.
		/// </summary>
		Vector3 rotationAxis;
		Quaternion baseRotation;
		Transform ratioArrow, speedArrow;
		Material deflectors;
		float angle;

		public Chevy_Cobalt(Car car) : base(car)
		{
			rotationAxis = new Vector3(0f, 1f, -1.9f).normalized;
			baseRotation = Quaternion.Euler(288.0f, 0.0f, 0.0f);
			shiftLamp = new SimpleLamp();
			// Created here but attached and placed only in SetCar.
			shiftLamp.CreateGO();
		}

		public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
		{
			base.SetCar(cockpitModel, phisics);
			
			var bundle = car.modelBundle;
			ratioArrow = cocpitTransform.Find("rpm_arrow");
			speedArrow = cocpitTransform.Find("speed_arrow");

			cocpitMaterial = new Material(cockpit_base_shader);
			cocpitMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_8_cockpit_albedo"));
			cocpitMaterial.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_8_cockpit_surface"));
			cocpitMaterial.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_8_cockpit_details"));
			// A mesh missing from the model makes Find return null, and the .gameObject access
			// then throws.
			SetCockpitMaterial(cocpitMaterial, cocpitTransform.Find("Object007").gameObject);

			steerMaterial = new Material(cockpit_base_shader);
			steerMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_8_steer_albedo"));
			steerMaterial.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_8_steer_surface"));
			steerMaterial.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_8_steer_detail"));
			SetCockpitMaterial(steerMaterial, cocpitTransform.Find("steer_wheel").gameObject);

			dashboardMaterial = new Material(cockpit_illum_opacue);
			dashboardMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_8_cockpit_tablo"));
			SetCockpitMaterial(dashboardMaterial, cocpitTransform.Find("Object008").gameObject);

			arrowMaterial = new Material(cockpit_illum_alpha);
			arrowMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_8_cockpit_arrow"));
			SetCockpitMaterial(arrowMaterial, cocpitTransform.Find("rpm_arrow").gameObject,
												cocpitTransform.Find("speed_arrow").gameObject);
			
			deflectors = new Material(cockpit_base_shader);
			deflectors.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_8_deflector_albedo"));
			deflectors.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_8_deflector_surface"));
			deflectors.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_8_deflector_detail"));
			SetCockpitMaterial(deflectors, cocpitTransform.Find("Object004").gameObject);

			mirrorMaterial = new Material(cockpit_flatMirror);
			mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
			// The mirror mesh in this model is named "mirrors"; it reflects the body paint
			// cubemap.
			SetCockpitMaterial(mirrorMaterial, cocpitTransform.Find("mirrors").gameObject);

			shiftLamp.SetCar(cockpitModel, phisics);
			shiftLamp.SetTransform(new Vector3(-0.191f, 0.827f, 0.771f), Quaternion.Euler(0f, -1f, -90f));
		}
		
		public override void Remove()
		{
			base.Remove();
			// The null check covers a Remove without a prior SetCar.
			if (deflectors != null)
				UnityEngine.Object.Destroy(deflectors);
		}

		public override void Update()
		{
			base.Update();
			float rpm = (phisics.engine.currentRPM / 8000f);
			float speed = phisics.velocity.z / 66.66f;

			// Both needles share one 200° scale: 0 RPM gives -100°, 4000 gives 0° and 8000 gives
			// +100°, with no clamp.
			angle = -100f + 200 * rpm;
			ratioArrow.localRotation = Quaternion.AngleAxis(angle, rotationAxis) * baseRotation;
			// A velocity.z of 0 gives -100°, 33.33 gives 0° and 66.66 gives +100°.
			angle = -100f + 200 * speed;
			speedArrow.localRotation = Quaternion.AngleAxis(angle, rotationAxis) * baseRotation;
		}
	}
}
