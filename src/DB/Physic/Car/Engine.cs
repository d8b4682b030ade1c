/*
 * Holds the torque model. The constructor samples the car's engine curve into 101-entry
 * full-throttle and resistance tables, the latter −0.75 × curve. Update maps the engine's rotation
 * value, plus a clutch offset that fades out, to a table sample. It blends resistance and full
 * torque by throttle, adds nitro, tapers throttle past the maximum and free-revs the engine while
 * the clutch is open. The value is smoothed over a 7-entry ring, and onProcessing subscribers may
 * rewrite it before it becomes torque. Drive writes currentRatio and calls LockClutch; Init must
 * run once the gear box exists.
 */
using UnityEngine;
using System;
using DB.Cars;

namespace DB.Physic.Car {
	/// <summary>
	/// One instance is reused every Update; handlers edit fullTorque and the engine reads it back.
	/// </summary>
	public class EngineDataStream {
		public float fullTorque;
	}

	public class Engine {

		// max rotation per minute
		float _maxRatio;

		// current throttle
		float _throttle;

		float pastThrottle = 0;

		// current torque
		float _torque;

		// angular SPEED correlative angular speed drive to angular speed wheel
		float aditionRatio = 0;

		// aditional rotatation time
		float clutchTime = 0;

		// current wheels angular speed
		public float currentRatio = 0;

		// base clutch time
		float baseClutchTime = 0.5f;

		// full throttle
		float[] fullThrottleTorque;

		// no throttle
		float[] resistanceTorque;

		// owner
		CarPhysic carPhysic;

		// gear box
		GearBox gearbox;

		// processor
		EngineDataStream processData;

		public readonly DriveRatios driveRatiosData;
		public readonly float maxTorque;





		// constructor
		public Engine(Cars.Car car) {
			carPhysic = car.physic;
			driveRatiosData = car.driveRatios;

			nitroData = car.driveNitrous;

			// Without nitro, time becomes 1, so nitroNormalCharge is 0 / 1 = 0.
			if (nitroData.enabled) {
				_nitroCharge = nitroData.time;
			} else {
				nitroData.time = 1;
			}

			// curve of engine
			AnimationCurve graf = car.GetEngineCurve();

			fullThrottleTorque = new float[101];
			resistanceTorque = new float[101];

			smoothRatios = new float[smoothWindow];

			maxTorque = 0;
			// create data graf
			for(int i = 0; i <= 100; i++) {
				float evTorque = graf.Evaluate(i * 0.01f);
				if (evTorque > maxTorque) {
					maxTorque = evTorque;
				}
				
				fullThrottleTorque[i] = evTorque;
				resistanceTorque[i] = -graf.Evaluate(i * 0.01f) * 0.75f;
			}

			// default max rpm
			maxRPM = 6500;

			processData = new EngineDataStream ();
		}

		// thorttle Get Set
		public float throttle {
			set {
				_throttle = value;
				// The event fires only on a jump of more than 0.3 in one set: 1.0 to 0.5 signals
				// closing, while gradual changes over many sets never fire.
				if(pastThrottle != value && pastThrottle - value > 0.3f) {
					ForcedThrottling(false);
				}


				if(pastThrottle != value && value - pastThrottle > 0.3f) {
					ForcedThrottling(true);
				}

				pastThrottle = value;
			}
			get { return _throttle; }
		}

		public void ForcedThrottling(bool opening) {
			if (onThrottling != null) {
				onThrottling (opening);
			}
		}

		public event Action<bool> onThrottling;

		// maxRpm set get
		public float maxRPM {
			// The getter and setter use reciprocal factors, so a value set through maxRPM reads
			// back unchanged, while maxRatios exposes the stored value.
			get { return _maxRatio * 9.549296f; }
			set { _maxRatio = value * 0.10471976f; }
		}

		// maxRatio get set
		public float maxRatios {
			get { return _maxRatio; }
			set { _maxRatio = value; }
		}

		// current rpm get
		public float currentRPM {
			get { return (smoothRatio + aditionRatio * clutchTime) * 9.549296f; }
		}

		// torque gen
		public float torque {
			get { return _torque; }
		}

		// lockClutch
		// set ant release driveTrain and wheels
		public void LockClutch(float newRatio, float time) {
			// Records the gap between engine speed and the new wheel-derived speed. Update fades
			// it linearly to zero over time seconds: a gap of 200 with time 0.3 still contributes
			// 100 after 0.15 s.
			aditionRatio = currentRatio - newRatio;
			clutchTime = time;
			baseClutchTime = time;
		}

		// processor set
		public event Action<EngineDataStream> onProcessing;





		// nitro

		DriveNitrous nitroData;

		bool nitroEnabled;

		public event Action<bool> onNitroStatusChange;

		public bool nitroAvailable {
			get {
				return nitroData.enabled;
			}
		}

		/// <summary>
		/// True while nitro exists and has not been fired since the last RestoreConsumables.
		/// </summary>
		public bool nitroHandicap {
			get {
				return nitroData.enabled && !nitroUsed;
			}
		}

		float _nitroCharge;

		public float nitroNormalCharge {
			get { return _nitroCharge / nitroData.time; }
		}

		bool nitroUsed;

		/// <summary>
		/// Scaling capacity also refills the charge to the new full amount.
		/// </summary>
		public void SetNitroCapacityMultiplier(float multiplier) {
			nitroData.time *= multiplier;
			_nitroCharge = nitroData.time;
		}

		public void SetNitroPowerMultipler(float multiplier) {
			nitroData.torque *= multiplier;
		}

		/// <summary>
		/// Ignored when nitro is already on or the charge is empty; the status event fires only on
		/// an actual change.
		/// </summary>
		public void EnableNitro() {
			if(nitroEnabled) {
				return;
			}

			if(_nitroCharge <= 0) {
				return;
			}
			nitroUsed = true;
			nitroEnabled = true;

			if(onNitroStatusChange != null) {
				onNitroStatusChange(nitroEnabled);
			}
		}

		public void RestoreConsumables() {
			_nitroCharge = nitroData.time;
			nitroUsed = false;
		}

		/// <summary>
		/// Amount is a fraction of full capacity: a capacity of 5 with amount 0.2 adds 1, capped at
		/// 5.
		/// </summary>
		public void RestoreNitro(float amount) {
			_nitroCharge += nitroData.time * amount;
			if(_nitroCharge > nitroData.time) {
				_nitroCharge = nitroData.time;
			}

		}

		public void DisableNitro() {
			if(!nitroEnabled) {
				return;
			}

			nitroEnabled = false;

			if(onNitroStatusChange != null) {
				onNitroStatusChange(nitroEnabled);
			}
		}






		// get torque sample
		public float GetTorqueBySample(int sample) {
			// Valid samples are 0 to 100.
			return fullThrottleTorque [sample];
		}


		// init
		public void Init() {
			gearbox = carPhysic.gearBox;
			gearbox.onSwitchStart += GearSwitchStarted;
			gearbox.onSwitchEnd += GearSwitchEnd;
		}

		/// <summary>
		/// Shifts out of or into gear index 0 raise no throttle events.
		/// </summary>
		void GearSwitchStarted (GearBox gbx)
		{
			if (gbx.gearIndex > 0) {
				ForcedThrottling (false);
			}
		}

		void GearSwitchEnd (GearBox gbx)
		{
			if (gbx.gearIndex > 0) {
				ForcedThrottling (true);
			}
		}


		// smooth
		const int smoothWindow = 7;
		int ratioWriteIndex = 0;
		float[] smoothRatios;
		float smoothRatio;
		float smoothThrottle = 1;



		// update
		public void Update (float deltaTime) {
			// convert ratio to sample of torque table, 942.48 rad/s is the full scale
			// min = 0, max = 99
			int sample = (int)(((currentRatio + (aditionRatio * (clutchTime / baseClutchTime))) / 942.48f) * 100f);
			// A combined speed of 471.24 maps to sample 50; the result is clamped to 0–99.
			if(sample < 0) {
				sample = 0;
			}
			if(sample > 99) {
				sample = 99;
			}


			// engine torqueTable
			float upTorque = fullThrottleTorque [sample];
			// engine torqueTable
			float downTorque = resistanceTorque [sample];
			// throttle smoothed value
			float sThrottle = throttle;
			// current max ratio
			float clutchMaxRatio = maxRatios;
			float clutchMaxRatioOffsetValue = 10.471975f;



			// make nitro more powerful
			if (nitroData.enabled && nitroEnabled && carPhysic.gearBox.clutch) {
				// Nitro adds torque and burns charge by deltaTime only while the clutch is
				// engaged, and switches itself off when the charge runs out.
				upTorque += nitroData.torque;
				_nitroCharge -= deltaTime;
				if(_nitroCharge <= 0) {
					DisableNitro();
				}
			}


			// correct sample by maxRatio

			if (currentRatio > clutchMaxRatio) {

				// Throttle falls linearly across the 10.47 margin above the maximum; at zero the
				// speed is pinned to maximum + margin. With a maximum of 680.68, a speed of 685.9
				// halves the throttle.
				sThrottle *= 1f - ((currentRatio - clutchMaxRatio) / clutchMaxRatioOffsetValue);

				if (sThrottle < 0) {
					sThrottle = 0;
					currentRatio = maxRatios + clutchMaxRatioOffsetValue;
				}

			} else if (currentRatio + aditionRatio > clutchMaxRatio) {

				// Caps the clutch offset so that speed plus offset never exceeds the maximum.
				aditionRatio = clutchMaxRatio - currentRatio;

			} else if (currentRatio < 60) {
				currentRatio = 60;
			}

			// calculate tourq throttle smoothed
			float fullTorque = downTorque + (upTorque - downTorque) * sThrottle;

			if (fullTorque < -0.1f)
			{
				fullTorque = 0.1f;
			}


			if (!gearbox.clutch) {


				// With the clutch open, smoothThrottle moves at 9·(2·throttle − 1) per second
				// within 0–1. Speed then rises by load × smoothThrottle and falls by unload × the
				// rest.
				smoothThrottle += (sThrottle - (1 - sThrottle)) * deltaTime * 9;
				if(smoothThrottle < 0) {
					smoothThrottle = 0;
				}
				if(smoothThrottle > 1) {
					smoothThrottle = 1;
				}
				currentRatio +=(driveRatiosData.load * smoothThrottle - driveRatiosData.unload * (1 - smoothThrottle)) * deltaTime;
			}

			// apply smooth
			smoothRatios [ratioWriteIndex] = currentRatio;
			ratioWriteIndex ++;

			if (ratioWriteIndex >= smoothWindow) {
				ratioWriteIndex = 0;
			}

			smoothRatio = 0;


			for (int i = 0; i < smoothWindow; i++) {
				smoothRatio += smoothRatios [i];
			}

			// Averages the last seven values; the ring starts as zeros, so the smoothed value
			// builds up over the first seven updates.
			smoothRatio /= smoothWindow;




			// torque processor
			processData.fullTorque = fullTorque;
			if (onProcessing != null) {
				onProcessing (processData);
			}

			// apply processed torque
			_torque = processData.fullTorque;

			// The clutch blend counts down one unit per second of deltaTime and stops at zero.
			clutchTime -= deltaTime * 1;
			if (clutchTime < 0) {
				clutchTime = 0;
			}
		}
	}

}
