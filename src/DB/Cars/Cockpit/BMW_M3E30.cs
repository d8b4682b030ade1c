/*
 * Runs the cockpit of one car model. The constructor derives the needle pivot from a fixed tilt
 * and creates the shift lamp. SetCar finds the needles, builds the cockpit, steering, dashboard,
 * needle, deflector and mirror materials from bundle textures, and places the lamp. Update maps
 * engine RPM and forward velocity onto needle angles every frame, so it depends on SetCar having
 * found the needle transforms. Remove adds destruction of the deflector material, the one material
 * held only by this class.
 */
using DB.Physic.Car;
using UnityEngine;

namespace DB.Cars.Cockpit
{
	public class BMW_M3E30 : CockpitController
	{
		Vector3 rotationAxis;
		/// <summary>
		/// Tilt applied to each needle before its spin; the spin axis is also derived from it.
		/// </summary>
		Quaternion baseRotation;
		Transform ratioArrow, speedArrow;
		Material deflectors;
		float angle;

		public BMW_M3E30(Car car) : base(car)
		{
			baseRotation = Quaternion.Euler(282.7f, 0.0f, 0.0f);
			// Rotating Vector3.up by the 282.7° tilt makes the spin axis follow the needles'
			// tilted up direction, instead of a hand-picked vector.
			rotationAxis = baseRotation * Vector3.up;
			shiftLamp = new SimpleLamp();
			shiftLamp.CreateGO();
		}

		public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
		{
			base.SetCar(cockpitModel, phisics);
			
			var bundle = car.modelBundle;
			ratioArrow = cocpitTransform.Find("rpm_arrow");
			speedArrow = cocpitTransform.Find("speed_arrow");

			cocpitMaterial = new Material(cockpit_base_shader);
			cocpitMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_91_cockpit_albedo"));
			cocpitMaterial.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_91_cockpit_surface"));
			cocpitMaterial.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_91_cockpit_details"));
			// Two meshes share the single cockpit material.
			SetCockpitMaterial(cocpitMaterial, cocpitTransform.Find("Object006").gameObject,
													cocpitTransform.Find("Object001").gameObject);

			steerMaterial = new Material(cockpit_base_shader);
			steerMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_tmp_steer_albedo"));
			steerMaterial.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_tmp_steer_surface"));
			steerMaterial.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_tmp_steer_details"));
			SetCockpitMaterial(steerMaterial, cocpitTransform.Find("steer_wheel").gameObject);

			dashboardMaterial = new Material(cockpit_illum_opacue);
			dashboardMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_tmp_dashboard"));
			SetCockpitMaterial(dashboardMaterial, cocpitTransform.Find("Object007").gameObject);

			arrowMaterial = new Material(cockpit_illum_alpha);
			arrowMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_tmp_dashboard_arrows"));
			SetCockpitMaterial(arrowMaterial, cocpitTransform.Find("rpm_arrow").gameObject,
												cocpitTransform.Find("speed_arrow").gameObject);
			
			deflectors = new Material(cockpit_base_shader);
			deflectors.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_tmp_deflector_albedo"));
			deflectors.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_tmp_deflector_surface"));
			deflectors.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_tmp_deflector_details"));
			// The deflector material is shared by two meshes as well.
			SetCockpitMaterial(deflectors, cocpitTransform.Find("Object010").gameObject,
											cocpitTransform.Find("Object011").gameObject);

			mirrorMaterial = new Material(cockpit_flatMirror);
			mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
			SetCockpitMaterial(mirrorMaterial, cocpitTransform.Find("mirror").gameObject);

			shiftLamp.SetCar(cockpitModel, phisics);
			shiftLamp.SetTransform(new Vector3(-0.168f, 0.807f, 0.572f), Quaternion.Euler(0f, -1.4f, -90f));
		}
		
		public override void Remove()
		{
			base.Remove();
			// Guards the case where Remove runs before SetCar created the material.
			if (deflectors != null)
				UnityEngine.Object.Destroy(deflectors);
		}

		public override void Update()
		{
			base.Update();
			float rpm = (phisics.engine.currentRPM / 8000f);
			float speed = phisics.velocity.z / 66.66f;

			Vector3 rot_AA = rotationAxis;
			// The RPM is divided by 8000 and mapped over 216° with no clamp: 0 RPM gives -108°,
			// 4000 gives 0° and 8000 gives +108°.
			angle = -108f + 216 * rpm;
			ratioArrow.localRotation = Quaternion.AngleAxis(angle, rot_AA) * baseRotation;
			// A velocity.z of 0 gives -135°, 33.33 gives 0° and 66.66 gives +135°; a faster or
			// negative z takes the needle off the ends of the arc.
			angle = -135f + 270 * speed;
			speedArrow.localRotation = Quaternion.AngleAxis(angle, rot_AA) * baseRotation;
		}
	}
}
