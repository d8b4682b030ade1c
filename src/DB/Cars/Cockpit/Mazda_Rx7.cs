/*
 * Builds and animates the cockpit of one car model. The constructor fixes the needle geometry and
 * creates a shift lamp. SetCar then looks up named children of the cockpit model, gives each a new
 * material textured from the car's model bundle, and places the lamp. Update turns the rev and
 * speed needles on every call from the physics values, using the needle transforms that SetCar
 * stores, so SetCar has to run first.
 */
using UnityEngine;
using DB.Physic.Car;
using DB.Physic;

namespace DB.Cars.Cockpit
{
	public class Mazda_Rx7 : CockpitController
	{
		/// <summary>
		/// Axis the needles turn about. It is baseRotation applied to the local up vector, so it
		/// tilts together with the needles' rest pose.
		/// </summary>
		Vector3 rotationAxis;
		Quaternion baseRotation;

		Transform ratioArrow;
		Transform speedArrow;
		
		Material deflectors;
		
		public Mazda_Rx7(Car car) : base(car)
		{
			baseRotation = Quaternion.Euler(282.7f, 0f, 0f);
			rotationAxis = baseRotation * Vector3.up;

			shiftLamp = new SimpleLamp();
			shiftLamp.CreateGO();
		}
		public override void SetCar (BodyObject cockpitModel, CarPhysic phisics)
		{
			// The base call comes first because every lookup below reads cocpitTransform and car,
			// and this class never assigns either one itself.
			base.SetCar (cockpitModel, phisics);

			var bundle = car.modelBundle;
			
			// Find returns null for a missing child, and the later .gameObject calls would then
			// throw, so the model must contain every child name used here.
			ratioArrow = cocpitTransform.Find("rpm_arrow");
			speedArrow = cocpitTransform.Find("speed_arrow");
			
			cocpitMaterial = new Material(cockpit_base_shader);
			
			cocpitMaterial.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_13_cockpit_albedo"));
			cocpitMaterial.SetTexture("_paramTexture",bundle.GetObjectOrNull<Texture2D>("car_13_cockpit_surface"));
			cocpitMaterial.SetTexture("_detailsTexture",bundle.GetObjectOrNull<Texture2D>("car_13_cockpit_details"));

			SetCockpitMaterial(cocpitMaterial,
				cocpitTransform.Find("interior").gameObject,
				cocpitTransform.Find("plastic").gameObject
				);
			
			
			steerMaterial = new Material(cockpit_base_shader);
			
			steerMaterial.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_13_steer_albedo"));
			steerMaterial.SetTexture("_paramTexture",bundle.GetObjectOrNull<Texture2D>("car_13_steer_surface"));
			steerMaterial.SetTexture("_detailsTexture",bundle.GetObjectOrNull<Texture2D>("car_13_steer_details"));
			
			SetCockpitMaterial(steerMaterial,
				cocpitTransform.Find("steer_wheel").gameObject
				);
			
			
			dashboardMaterial = new Material(cockpit_illum_opacue);
			
			dashboardMaterial.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_13_dashboard"));
			
			SetCockpitMaterial(dashboardMaterial,
				cocpitTransform.Find("Object001").gameObject
				);
			
			
			arrowMaterial = new Material(cockpit_illum_alpha);
			
			arrowMaterial.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_13_dashboard_arrows"));
			
			SetCockpitMaterial(arrowMaterial,
				cocpitTransform.Find("rpm_arrow").gameObject,
				cocpitTransform.Find("speed_arrow").gameObject
				);
			
			
			deflectors = new Material(cockpit_base_shader);
			
			deflectors.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_13_deflector_albedo"));
			deflectors.SetTexture("_paramTexture",bundle.GetObjectOrNull<Texture2D>("car_13_deflector_surface"));
			deflectors.SetTexture("_detailsTexture",bundle.GetObjectOrNull<Texture2D>("car_13_deflector_details"));
			
			SetCockpitMaterial(deflectors,
				cocpitTransform.Find("Object002").gameObject
				);
			
			
			mirrorMaterial = new Material(cockpit_flatMirror);
			
			mirrorMaterial.SetTexture("_Cube",car.paint_Body._cubemap);
			
			
			
			SetCockpitMaterial(mirrorMaterial,
				cocpitTransform.Find("mirror").gameObject
				);
			
			
			shiftLamp.SetCar (cockpitModel, phisics);
			shiftLamp.SetTransform(new Vector3(0.519f,0.653f,0.415f), Quaternion.Euler(0f,-1.4f,-90f));
		}
		public override void Remove ()
		{
			base.Remove ();
			
			// deflectors is a field of this class only, so it is destroyed here after the base
			// cleanup. The null check lets Remove run even if SetCar never did.
			if (deflectors != null)
				GameObject.Destroy(deflectors);
		}
		float angle;
		public override void Update ()
		{
			base.Update ();
			float ratio = phisics.engine.currentRPM / 8000f;
			float maxspeed = phisics.velocity.z/66.66f;
			
			Vector3 axis = rotationAxis;
			
			// The rev needle sweeps 216 degrees centred on zero: 0 rpm gives -108, 4000 rpm gives
			// 0 and 8000 rpm gives +108. Nothing clamps it beyond that.
			angle = -108f  + 216f * ratio;
			
			ratioArrow.localRotation = Quaternion.AngleAxis( angle, axis) * baseRotation;
			
			// The speed needle sweeps 270 degrees: a velocity.z of 0 gives -135, 33.33 gives 0 and
			// 66.66 gives +135. A negative z turns the needle below its start.
			angle = -135f  + 270f * maxspeed;
			
			speedArrow.localRotation = Quaternion.AngleAxis( angle, axis) * baseRotation;
		}
	}
}
