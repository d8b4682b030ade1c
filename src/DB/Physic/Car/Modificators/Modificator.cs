/*
 * Modifiers that attach to a car's physics for a race and change its behaviour on each update
 * until they expire. They cover a timed start that shifts up, a rolling start that holds speed and
 * then gives full throttle, a throttle-driven body roll during the start, a launch sequence that
 * raises the engine ratio with random pops and shakes, and multipliers on engine torque.
 * ApplayToCar is where each modifier subscribes to car, gearbox, engine or race events. The
 * engine-hooked modifiers unsubscribe in their Expire overrides, while the event-ended ones
 * unsubscribe in the handler that calls Expire.
 */
using System;
using UnityEngine;
using LanteTra;
using DB.Physic.Car;
using LanteTra.UI;
using DB.Events;

namespace DB.Physic.Car.Modificators
{
	/// <summary>
	/// Counts startDelay down by each update's dTime and, once it reaches zero or below, expires
	/// and asks the gearbox for one upshift; a delay of 1.5 with dTime 0.5 fires on the third
	/// update.
	/// </summary>
	public class DragStartTime : Modificator
	{
		float startDelay;
		
		public DragStartTime (float startDelay)
		{
			this.startDelay = startDelay;
		}

		public override void Update (float dTime)
		{
			base.Update (dTime);
			
			startDelay -= dTime;
			
			if (startDelay <= 0)
			{
				Expire();
				targetCar.gearBox.ChangeUp(true);
			}
		}		
	}	
	
	public class RollonStartTime : Modificator
	{
		float startDelay;

		public RollonStartTime (float startDelay)
		{
			this.startDelay = startDelay;
		}

		/// <summary>
		/// Speed and throttle are forced before the race-state check, so the car holds forward
		/// velocity 10 with no throttle even before the race is running.
		/// </summary>
		public override void Update (float dTime)
		{
			base.Update (dTime);
			targetCar.velocity.z = 10;
			targetCar.control.throttle = 0;
			// Leaving early here keeps the countdown frozen until the race is in progress, so the
			// delay is measured from the race start.
			if (race.state != Race.RaceState.inProgress) return;
			startDelay -= dTime;
			
			if (startDelay <= 0)
			{
				Expire();
				// This runs after throttle was forced to 0 earlier in the same update, so full
				// throttle wins on the expiry frame.
				targetCar.control.throttle = 1;
			}
		}		
	}
	
	/// <summary>
	/// Each update applies a local roll torque of animationTorques.x times engine throttle times
	/// 0.2; x = 100 at throttle 0.5 gives 10.
	/// </summary>
	public class ThrottleTorque : Modificator
	{
		Vector2 animationTorques;

		public ThrottleTorque ()
		{
		}
		
		public override void Update (float dTime)
		{
			base.Update (dTime);
			
			targetCar.ApplayTorqueLocal(new Vector3(0, 0, animationTorques.x) * targetCar.engine.throttle * 0.2f);
		}

		/// <summary>
		/// Copies the car's torque values and subscribes to race state changes; that handler is the
		/// only place this modifier expires.
		/// </summary>
		public override void ApplayToCar (CarPhysic targetCar, DB.Race.Race race)
		{
			animationTorques = targetCar.car.animtionTorques;
			
			race.onStateChanged += RaceStateChabged;
			
			base.ApplayToCar (targetCar, race);
		}

		void RaceStateChabged (DB.Race.RaceState past, DB.Race.RaceState cureent, bool handled)
		{
			// Any transition into a state other than classicStartProcess ends the modifier and
			// drops the subscription; staying in that state keeps it alive.
			if (cureent != Race.RaceState.classicStartProcess)
			{
				Expire();
				race.onStateChanged -= RaceStateChabged;
			}
		}
		
	}
	
	public class LaunchControll : Modificator
	{
		Vector2 animationTorques;
		AudioClip[] clips;

		public LaunchControll ()
		{
			// Nine clips, matching Random.Range(0, 9) below, whose integer upper bound is
			// exclusive and yields indexes 0 to 8.
			clips = new AudioClip[]{CachManager.GetSound("race.launch_pop_0"),
									CachManager.GetSound("race.launch_pop_1"),
									CachManager.GetSound("race.launch_pop_2"),
									CachManager.GetSound("race.launch_pop_3"),
									CachManager.GetSound("race.launch_pop_4"),
									CachManager.GetSound("race.launch_pop_5"),
									CachManager.GetSound("race.launch_pop_6"),
									CachManager.GetSound("race.launch_pop_7"),
									CachManager.GetSound("race.launch_pop_8"),};
		}

		float startRatios;
		float targetRatios;
		
		float soundDelay;
		
		/// <summary>
		/// The ratio ramp runs from the engine's current ratio to 75% of maxRatios; the first gear
		/// switch start expires the modifier.
		/// </summary>
		public override void ApplayToCar (CarPhysic targetCar, Race.Race race)
		{
			animationTorques = targetCar.car.animtionTorques;
			
			startRatios = targetCar.engine.currentRatio * 1f;
			targetRatios = targetCar.engine.maxRatios * 0.75f;
			
			targetCar.gearBox.onSwitchStart += GearSwitched;
			
			base.ApplayToCar (targetCar, race);
		}

		void GearSwitched (GearBox obj)
		{
			Expire();
			targetCar.gearBox.onSwitchStart -= GearSwitched;
		}
		
		float ratioprogress;
		float vibration;
		float pitchValue;
		public override void Update (float dTime)
		{
			base.Update (dTime);
			
			targetCar.control.throttle = 1;
			
			// Progress rises by 3 per second, so the ramp takes about a third of a second; with
			// dTime 0.1 it goes 0.3, 0.6, 0.9, then clamps at 1.
			ratioprogress += dTime * 3f;
			if (ratioprogress >= 1f)
			{
				ratioprogress = 1f;
				
				// soundDelay starts at 0, so the first pop plays on the first update after the
				// ramp completes.
				soundDelay -= dTime;
				vibration -= dTime;
				if (soundDelay <= 0)
				{
					// Product of two sums of three uniform values, divided by 9, so it lies in
					// 0..1 with mean 0.25; at 0.25 the next delay is 0.12 + 0.55 × 0.25 ≈ 0.26 s.
					float drndsqrt = (UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value) *
						(UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value) / 9f;
					
					soundDelay = Mathf.Lerp (0.12f, 0.67f, drndsqrt);
					AudioClip clip = clips[UnityEngine.Random.Range(0, 9)];
					float psKH = UnityEngine.Random.Range(0.95f, 1f);
					float psPtch = UnityEngine.Random.Range(0.98f, 1.02f);
					SoundManager.PlayIntarface(clip, psKH, false, 0f, psPtch);
					
					// The shake lasts 0.07 to 0.13 s after each pop, with a random pitch factor
					// that scales the x torque.
					vibration = 0.07f + UnityEngine.Random.value * 0.06f;
					pitchValue = UnityEngine.Random.Range(-0.15f, 0.15f);
				}
				
				if (vibration > 0)
					targetCar.ApplayTorqueLocal(new Vector3(animationTorques.y * pitchValue, 0, animationTorques.x * 0.4f));
			}
			else
			{
				// During the ramp only a steady roll torque of 0.3 × x is applied.
				targetCar.ApplayTorqueLocal(new Vector3(0, 0, animationTorques.x * 0.3f));
			}
			
			// Overwrites the engine ratio each update, so the engine's own ratio has no effect
			// while this is active.
			targetCar.engine.currentRatio = Mathf.Lerp(startRatios, targetRatios, ratioprogress);
		}
		
	}
	
	/// <summary>
	/// Scales only positive fullTorque in the engine's processing callback; zero or negative torque
	/// passes through, and 300 with powerup 1.2 becomes 360.
	/// </summary>
	public class EnginePowerup : Modificator
	{
		protected float powerup;
		
		public EnginePowerup (float powerup)
		{
			this.powerup = powerup;
		}
		
		protected override void Expire ()
		{
			base.Expire();
			
			targetCar.engine.onProcessing -= EngineProcessing;
		}

		public override void ApplayToCar (CarPhysic targetCar, DB.Race.Race race)
		{
			base.ApplayToCar (targetCar, race);
			
			targetCar.engine.onProcessing += EngineProcessing;
		}

		void EngineProcessing (DB.Physic.Car.EngineDataStream dataStream)
		{
			if (dataStream.fullTorque > 0)
			{
				dataStream.fullTorque = dataStream.fullTorque * powerup;
			}
		}
	}

	
	/// <summary>
	/// Lasts for the given time through SetTemporary and combines the same positive-torque
	/// multiplier with a grip bonus of bonus − 1, so 1.3 gives torque ×1.3 and a grip value of 0.3.
	/// </summary>
	public class PowerAndGripBonus : Modificator
	{
		float bonus;
		int gripBonusOffset;

		public PowerAndGripBonus (float bonus, float time)
		{
			this.bonus = bonus;
			SetTemporary(time);
		}

		protected override void Expire ()
		{
			base.Expire();
			targetCar.engine.onProcessing -= EngineProcessing;
			// Clears the grip slot this modifier claimed, so the offset taken in ApplayToCar must
			// refer to the same car.
			targetCar.SetGripBonus(0, gripBonusOffset);
		}
		
		void EngineProcessing (DB.Physic.Car.EngineDataStream dataStream)
		{
			if (dataStream.fullTorque > 0)
			{
				dataStream.fullTorque *= bonus;
			}
		}
		
		public override void ApplayToCar (CarPhysic targetCar, DB.Race.Race race)
		{
			base.ApplayToCar (targetCar, race);
			targetCar.engine.onProcessing += EngineProcessing;

			// The grip slot is claimed once at apply time and kept for the reset in Expire.
			gripBonusOffset = targetCar.GetGripBonusOffset();
			targetCar.SetGripBonus(bonus - 1, gripBonusOffset);
		}
	}

	
	/// <summary>
	/// Same positive-torque scaling as PowerAndGripBonus but without a grip bonus or time limit.
	/// </summary>
	public class PowerMultyplicator: Modificator
	{
		
		float bonus;		
		public PowerMultyplicator (float bonus)
		{
			this.bonus = bonus;
		}
		
		protected override void Expire ()
		{
			base.Expire();
			
			targetCar.engine.onProcessing -= EngineProcessing;
		}

		void EngineProcessing (DB.Physic.Car.EngineDataStream dataStream)
		{
			if (dataStream.fullTorque > 0)
			{
				dataStream.fullTorque *= bonus;
			}
		}

		public override void ApplayToCar (CarPhysic targetCar, DB.Race.Race race)
		{
			base.ApplayToCar (targetCar, race);
			
			targetCar.engine.onProcessing += EngineProcessing;
		}	
	}
}
