/*
 * Drives the in-car cockpit for one model. The constructor fixes the needle pivot and creates the
 * shift lamp. SetCar then finds the two needle transforms, builds one material per cockpit part
 * from the car's bundle textures, and places the lamp. Update turns both needles each frame from
 * engine RPM and forward velocity. SetCar has to run before Update, because Update rotates the
 * needle transforms that SetCar looks up. Remove destroys the two materials this class keeps in
 * its own fields, after the base cleanup.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
	public class BMW_M3 : CockpitController
	{
		/// <summary>
		/// Fixed axis that both needles spin about; it is set once in the constructor and does not
		/// depend on baseRotation.
		/// </summary>
		Vector3 rotationAxis;
		Quaternion baseRotation;
		Transform ratioArrow, speedArrow;
		Material centralConsole, deflectors;
		/// <summary>
		/// Scratch angle in degrees, reused for both needles; after Update it holds the speed
		/// needle's angle.
		/// </summary>
		float angle;

		public BMW_M3(Car car) : base(car)
		{
			rotationAxis = new Vector3(0f, 1f, -2.3f).normalized;
			baseRotation = Quaternion.Euler(288.0f, 0.0f, 0.0f);
			shiftLamp = new SimpleLamp();
			// The lamp object exists from construction on; SetCar later attaches it to the physics
			// and positions it.
			shiftLamp.CreateGO();
		}

		public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
		{
			base.SetCar(cockpitModel, phisics);
			
			var bundle = car.modelBundle;
			cocpitMaterial = new Material(cockpit_base_shader);
			// Transform.Find returns null for a missing child, so a model without any of the names
			// looked up here makes the following .gameObject access, or Update, throw.
			ratioArrow = cocpitTransform.Find("rpm_arrow");
			speedArrow = cocpitTransform.Find("speed_arrow");

			cocpitMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_3_cockpit_albedo"));
			cocpitMaterial.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_3_cockpit_surface"));
			cocpitMaterial.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_3_cockpit_detail"));
			SetCockpitMaterial(cocpitMaterial, cocpitTransform.Find("cockpit").gameObject);

			steerMaterial = new Material(cockpit_base_shader);
			steerMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_3_steer_albedo"));
			steerMaterial.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_3_steer_surface"));
			steerMaterial.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_3_steer_detail"));
			SetCockpitMaterial(steerMaterial, cocpitTransform.Find("steer_wheel").gameObject);

			dashboardMaterial = new Material(cockpit_illum_opacue);
			dashboardMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_3_tablo"));
			SetCockpitMaterial(dashboardMaterial, cocpitTransform.Find("tablo").gameObject);

			arrowMaterial = new Material(cockpit_illum_alpha);
			arrowMaterial.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_3_arrows_tablo"));
			SetCockpitMaterial(arrowMaterial, cocpitTransform.Find("rpm_arrow").gameObject,
												cocpitTransform.Find("speed_arrow").gameObject);
			
			centralConsole = new Material(cockpit_illum_opacue);
			centralConsole.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_3_central_console"));
			SetCockpitMaterial(centralConsole, cocpitTransform.Find("console").gameObject);

			deflectors = new Material(cockpit_base_shader);
			deflectors.SetTexture("_baseTexture", bundle.GetObjectOrNull<Texture2D>("car_3_deflector_albedo"));
			deflectors.SetTexture("_paramTexture", bundle.GetObjectOrNull<Texture2D>("car_3_deflector_surface"));
			deflectors.SetTexture("_detailsTexture", bundle.GetObjectOrNull<Texture2D>("car_3_deflector_detail"));
			SetCockpitMaterial(deflectors, cocpitTransform.Find("pechka").gameObject);

			mirrorMaterial = new Material(cockpit_flatMirror);
			// The mirror reflects the body paint's cubemap instead of a texture from the bundle.
			mirrorMaterial.SetTexture("_Cube", car.paint_Body._cubemap);
			SetCockpitMaterial(mirrorMaterial, cocpitTransform.Find("mirror").gameObject);

			shiftLamp.SetCar(cockpitModel, phisics);
			shiftLamp.SetTransform(new Vector3(-0.176f, 0.762f, 0.53f), Quaternion.Euler(0f, -1f, -90f));
		}
		
		public override void Remove()
		{
			base.Remove();
			// The null checks let Remove run even if SetCar never created these materials.
			if (centralConsole != null)
				UnityEngine.Object.Destroy(centralConsole);
			if (deflectors != null)
				UnityEngine.Object.Destroy(deflectors);
		}

		public override void Update()
		{
			base.Update();
			float rpm = (phisics.engine.currentRPM / 10000f);
			float speed = phisics.velocity.z / 55.55f;

			// Linear map over a 206° arc with no clamp: 0 RPM gives -103°, 5000 gives 0° and 10000
			// gives +103°; higher RPM swings past the end of the arc.
			angle = -103f + 206 * rpm;
			// baseRotation tilts the needle first, then AngleAxis turns it about rotationAxis in
			// the parent's space.
			ratioArrow.localRotation = Quaternion.AngleAxis(angle, rotationAxis) * baseRotation;
			// Same kind of map over 266°: a velocity.z of 0 gives -133°, 27.775 gives 0° and 55.55
			// gives +133°; a negative z turns the needle below its rest position.
			angle = -133f + 266 * speed;
			speedArrow.localRotation = Quaternion.AngleAxis(angle, rotationAxis) * baseRotation;
		}
	}
}
