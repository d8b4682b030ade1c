/*
 * Builds and animates one cockpit model whose cockpit textures are "car_91", while the steering
 * wheel, dashboard, needles and deflectors use "car_tmp" names. The constructor sets the needle
 * tilt and creates the SimpleLamp object. SetCar runs the base setup, finds the needles, builds
 * each material from the car's model bundle and binds it to named children. It then attaches and
 * places the lamp. Update turns both needles every frame and depends on SetCar having run.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Cars.Cockpit
{
	public class Toyota_Supra : CockpitController 
	{
		private Vector3	   	 	rotationAxis;
		private Quaternion		baseRotation;

		private Transform		ratioArrow;
		private Transform		speedArrow;

		private Material		deflectors;

		private float			angle;


		// Use this for initialization
		public Toyota_Supra (Car car):base(car)
		{			
			baseRotation = Quaternion.Euler(282.7f, 0f, 0f);
			// The spin axis is Vector3.up tilted by the same rotation as the needles' rest pose,
			// so the needles turn around that leaning axis.
			rotationAxis = baseRotation * Vector3.up;	

			shiftLamp = new SimpleLamp ();
			shiftLamp.CreateGO ();
		}

		public override void SetCar(BodyObject cockpitModel, CarPhysic phisics)
		{					
			base.SetCar (cockpitModel, phisics);				
			var bundle = car.modelBundle;
			ratioArrow = cocpitTransform.Find ("rpm_arrow");
			speedArrow = cocpitTransform.Find ("speed_arrow");

			//cockput1 baked shadow+env
			cocpitMaterial = new Material (cockpit_base_shader);
			cocpitMaterial.SetTexture ("_baseTexture", 	bundle.GetObjectOrNull<Texture2D> ("car_91_cockpit_albedo"));
			cocpitMaterial.SetTexture ("_paramTexture", 	bundle.GetObjectOrNull<Texture2D> ("car_91_cockpit_surface"));
			cocpitMaterial.SetTexture ("_detailsTexture", 	bundle.GetObjectOrNull<Texture2D> ("car_91_cockpit_details"));	
			// Two children, "Object006" and "Object001", share the cockpit material. A missing
			// name makes Find return null and .gameObject throw.
			SetCockpitMaterial(cocpitMaterial, new GameObject[]{cocpitTransform.Find("Object006").gameObject, cocpitTransform.Find("Object001").gameObject});





			steerMaterial  = new Material(cockpit_base_shader);
			steerMaterial.SetTexture("_baseTexture",   bundle.GetObjectOrNull<Texture2D>("car_tmp_steer_albedo"));
			steerMaterial.SetTexture("_paramTexture",  bundle.GetObjectOrNull<Texture2D>("car_tmp_steer_surface"));
			steerMaterial.SetTexture("_detailsTexture",bundle.GetObjectOrNull<Texture2D>("car_tmp_steer_details"));	
			SetCockpitMaterial(steerMaterial, new GameObject[]{cocpitTransform.Find("steer_wheel").gameObject});		



			dashboardMaterial  = new Material(cockpit_illum_opacue);			
			dashboardMaterial.SetTexture("_baseTexture",   bundle.GetObjectOrNull<Texture2D>("car_tmp_dashboard"));					
			SetCockpitMaterial(dashboardMaterial, new GameObject[]{cocpitTransform.Find("Object007").gameObject});		

			arrowMaterial = new Material(cockpit_illum_alpha);			
			arrowMaterial.SetTexture("_baseTexture",   bundle.GetObjectOrNull<Texture2D>("car_tmp_dashboard_arrows"));					
			SetCockpitMaterial(arrowMaterial, new GameObject[]{cocpitTransform.Find("rpm_arrow").gameObject, cocpitTransform.Find("speed_arrow").gameObject});					

			deflectors = new Material(cockpit_base_shader);			
			deflectors.SetTexture("_baseTexture",   bundle.GetObjectOrNull<Texture2D>("car_tmp_deflector_albedo"));	
			deflectors.SetTexture("_paramTexture",   bundle.GetObjectOrNull<Texture2D>("car_tmp_deflector_surface"));	
			deflectors.SetTexture("_detailsTexture",   bundle.GetObjectOrNull<Texture2D>("car_tmp_deflector_details"));					
			// The deflector material covers two children in this model.
			SetCockpitMaterial(deflectors, new GameObject[]{cocpitTransform.Find("Object010").gameObject, cocpitTransform.Find("Object011").gameObject});					
                              

			mirrorMaterial = new Material(cockpit_flatMirror);
			mirrorMaterial.SetTexture ("_Cube", car.paint_Body._cubemap);
			SetCockpitMaterial(mirrorMaterial, new GameObject[]{cocpitTransform.Find ("mirror").gameObject});
		



			shiftLamp.SetCar (cockpitModel, phisics);
			shiftLamp.SetTransform (new Vector3 (0.53f, 0.676f, 0.642f), Quaternion.Euler(0f, -1.4f, -90));
		}

		public override void Remove ()
		{
			base.Remove ();
			// Guards Remove when SetCar never created deflectors; the base call runs first either
			// way.
			if (deflectors != null) {
				GameObject.Destroy (deflectors);
			}
		}

		public override void Update()
		{
			base.Update ();	
			float RR = phisics.engine.currentRPM / 8000f;
			float RS = phisics.velocity.z / 66.66f;
			Vector3 axis = rotationAxis;
			// RR = rpm / 8000 maps to a 216 degree sweep: 0 rpm gives -108, 4000 gives 0 and 8000
			// gives +108.
			angle = -108 + 216 * RR;
			ratioArrow.localRotation = Quaternion.AngleAxis(angle, axis) * baseRotation;
			// RS = velocity.z / 66.66 maps to 270 degrees: 0 gives -135 and 66.66 gives +135.
			// Neither value is clamped, so the needles overshoot outside that range.
			angle = -135 + 270 * RS;
			speedArrow.localRotation = Quaternion.AngleAxis(angle, axis) * baseRotation;	
		}




	}
}
