/*
 * Builds a car's sound and effect components around one shared emitter GameObject, which is
 * attached above the car's mass center so the sounds follow the car. Nitro and blowoff are created
 * only when the car has nitro available or a blowoff fitted, and every later call guards those two
 * for null. The expected lifecycle is: construct, Start, then Update once per frame, then Remove.
 */
using UnityEngine;
using LanteTra.UI;
using DB.Cars.Effects;
using LanteTra;

namespace DB.Cars
{
	public class EffectsSystem
	{		
		public Sound_Engine engine;
		public Sound_GearBox gearbox;
		public Engine_Bangs bangs;
		public BurnoutEffect_Race burnout;
		public Engine_Nitro nitro;
		public Wheel_Skid skid;
		public Blowoff blowoff;

		public EffectsSystem(Car targetCar)
		{
			// Every effect gets this same GameObject, so they all play from one point.
			soundEmitter = new GameObject("soundSystemEmitter"); 
	
			engine = new Sound_Engine(targetCar, soundEmitter);
			gearbox = new Sound_GearBox(targetCar, soundEmitter);
			bangs = new Engine_Bangs(targetCar, soundEmitter);
			burnout = new BurnoutEffect_Race(targetCar, soundEmitter);
			skid = new Wheel_Skid(targetCar, soundEmitter);

			if (targetCar.physic.engine.nitroAvailable)
				nitro = new Engine_Nitro(targetCar, soundEmitter);

			if (targetCar.blowoffParams.id != BlowoffID.none)
				blowoff = new Blowoff(targetCar, soundEmitter);

			this.targetCar = targetCar;

			// The emitter is parented after the effects are created and placed 0.6 units above the
			// mass center, with no rotation relative to it.
			soundEmitter.transform.parent = targetCar.massCenterTransform;          
			soundEmitter.transform.localRotation = Quaternion.identity;
			soundEmitter.transform.localPosition = Vector3.up * 0.6f;
		}		

		public void SetVolume(float volume)
		{
			// Scales the caller's volume by the global car audio setting; for example, 0.5 × 0.8
			// gives 0.4 for every effect listed below. Burnout and nitro are not given a volume
			// here.
			float volume2 = volume * Config.audio.cars;

			engine.SetVolume(volume2);
			gearbox.SetVolume(volume2);
			bangs.SetVolume(volume2);
			skid.SetVolume (volume2);
			if (blowoff != null)
				blowoff.SetValume(volume2);
		}

		// Effects system
		public void Start(Environment env)
		{
			// The env argument is not used. Only the engine is enabled and the burnout effect
			// prepared.
			engine.Endable();
			burnout.Prepare ();
		}

		public void SwitchToCockpit()
		{
			engine.SwitchToCockpit();
		}

		public void SwitchToCarBody()
		{
			engine.SwitchToBody();
		}

		public void Update()
		{
			engine.Update();
			bangs.Update();
			burnout.Update();

			skid.Update();

			if (nitro != null)
				nitro.Update();
			if (blowoff != null)
				blowoff.Update();
		}

		public void Remove()
		{
			engine.Remove();
			burnout.Remove();
			skid.Remove();

			if (nitro != null)
				nitro.Remove();
			bangs.Remove();

			// The shared emitter is destroyed last, after the effects' own Remove calls have run.
			GameObject.Destroy(soundEmitter);
		}

		#region private
		
		private GameObject soundEmitter;
		private Car targetCar;
		#endregion
	}
	
}
