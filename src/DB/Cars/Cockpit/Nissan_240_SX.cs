/*
 * Builds the interior for one car and keeps its two gauge needles moving. The constructor sets the
 * needle rest pose and turning axis and creates the shift lamp. SetCar assigns bundle-textured
 * materials to named child meshes and records the needle transforms. Update reads those transforms
 * and the physics values on each call, so it needs SetCar to have run.
 */
using UnityEngine;
using DB.Physic.Car;
using DB.Physic;

namespace DB.Cars.Cockpit
{
	public class Nissan_240_SX : CockpitController
	{
		Vector3 rotationAxis;
		Quaternion baseRotation;
		
		Transform ratioArrow;
		Transform speedArrow;
		
		Material deflectors;

		float angle;

		public Nissan_240_SX(Car car) : base(car)
		{
			// This axis is a fixed normalized vector, set independently of baseRotation, so
			// editing one leaves the other as it was.
			rotationAxis = new Vector3(0f,1f,-1.9f).normalized;
			
			baseRotation = Quaternion.Euler(288f, 0f, 0f);
			shiftLamp = new SimpleLamp();
			shiftLamp.CreateGO();
		}
		
		public override void SetCar (BodyObject cockpitModel, CarPhysic phisics)
		{
			// This must precede the lookups, which read cocpitTransform and car from the base
			// class.
			base.SetCar (cockpitModel, phisics);
			
			var bundle = car.modelBundle;
			
			ratioArrow = cocpitTransform.Find("rpm_arrow");
			speedArrow = cocpitTransform.Find("speed_arrow");
			
			cocpitMaterial = new Material(cockpit_base_shader);
			
			cocpitMaterial.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_1_cockpit_albedo"));
			cocpitMaterial.SetTexture("_paramTexture",bundle.GetObjectOrNull<Texture2D>("car_1_cockpit_surface"));
			cocpitMaterial.SetTexture("_detailsTexture",bundle.GetObjectOrNull<Texture2D>("car_1_cockpit_details"));

			SetCockpitMaterial(cocpitMaterial,
				cocpitTransform.Find("Object007").gameObject
				);
			
			
			steerMaterial = new Material(cockpit_base_shader);
			
			steerMaterial.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_1_steer_albedo"));
			steerMaterial.SetTexture("_paramTexture",bundle.GetObjectOrNull<Texture2D>("car_1_steer_surface"));
			steerMaterial.SetTexture("_detailsTexture",bundle.GetObjectOrNull<Texture2D>("car_1_steer_detail"));
			
			SetCockpitMaterial(steerMaterial,
				cocpitTransform.Find("steer_wheel").gameObject
				);
			
			
			dashboardMaterial = new Material(cockpit_illum_opacue);
			
			dashboardMaterial.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_1_cockpit_tablo"));
			
			SetCockpitMaterial(dashboardMaterial,
				cocpitTransform.Find("Object008").gameObject
				);
			
			
			arrowMaterial = new Material(cockpit_illum_alpha);
			
			arrowMaterial.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_1_cockpit_arrow"));
			
			SetCockpitMaterial(arrowMaterial,
				cocpitTransform.Find("rpm_arrow").gameObject,
				cocpitTransform.Find("speed_arrow").gameObject
				);
			
			
			deflectors = new Material(cockpit_base_shader);
			
			deflectors.SetTexture("_baseTexture",bundle.GetObjectOrNull<Texture2D>("car_1_deflector_albedo"));
			deflectors.SetTexture("_paramTexture",bundle.GetObjectOrNull<Texture2D>("car_1_deflector_surface"));
			deflectors.SetTexture("_detailsTexture",bundle.GetObjectOrNull<Texture2D>("car_1_deflector_detail"));
			
			SetCockpitMaterial(deflectors,
				cocpitTransform.Find("Object004").gameObject
				);
			
			
			mirrorMaterial = new Material(cockpit_flatMirror);
			
			mirrorMaterial.SetTexture("_Cube",car.paint_Body._cubemap);
			
			
			
			
			// The mirror child here is named "mirrors". If the model lacked that name, Find would
			// return null and .gameObject would throw.
			SetCockpitMaterial(mirrorMaterial,
				cocpitTransform.Find("mirrors").gameObject
				);
			
			
			shiftLamp.SetCar (cockpitModel, phisics);
			shiftLamp.SetTransform(new Vector3(-0.191f,0.671f,0.594f), Quaternion.Euler(0f,-1f,-90f));
		}
		public override void Remove ()
		{
			base.Remove ();
			
			// Only the deflectors material is owned by this class, so it is destroyed here. The
			// check allows Remove before SetCar.
			if (deflectors != null)
				GameObject.Destroy(deflectors);
		}
		public override void Update ()
		{
			base.Update ();
			// There is no clamp: revs above 8000, or a velocity.z above 66.66, carry the needles
			// past their end marks.
			float ratio = phisics.engine.currentRPM / 8000f;
			float maxspeed = phisics.velocity.z/66.66f;
			
			// Both needles share a 200-degree sweep: 0 rpm gives -100, 4000 rpm gives 0 and 8000
			// rpm gives +100.
			angle = -100f + (200f * ratio);
			
			ratioArrow.localRotation = Quaternion.AngleAxis( angle, rotationAxis) * baseRotation;
			
			// The speed needle uses the same formula. A velocity.z of 66.66 gives +100, and a
			// negative z turns the needle below -100.
			angle = -100f + (200f * maxspeed);
			
			speedArrow.localRotation = Quaternion.AngleAxis( angle, rotationAxis) * baseRotation;
		}
	}
}
