/*
 * Turns the generic rigid body into a four-wheeled car. The constructor builds four Suspension
 * objects from the car's axle, suspension and wheel data: indices 0 and 1 are the back axle, 2 and
 * 3 the front, and even indices sit at +width. It then builds the engine, the gear box and a Drive
 * chosen by drive type, and registers the car with the world. Each step, Update runs the
 * modificators and pushes throttle into the engine. It updates the engine and the gear box, hands
 * engine torque times the gear ratio to the drive, updates the suspension, and then lets the drive
 * feed wheel speed back into the engine. OnUpdate, installed as Body.onUpdate, reports skid
 * changes and copies the pose to the car.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DB.Cars;
using DB.Race;
using DB.Physic.Car.Modificators;

namespace DB.Physic.Car {
	public class CarPhysic : Body {

		// array of suspension
		public Suspension[] suspensionPhysic;

		// wheell base length
		float baseLength;

		// wheell base width
		float baseWidth;

		// this car
		public readonly Cars.Car car;

		/// <summary>
		/// Engine is built after car.ConnectPhysic and reads car.physic; Drive reads gearBox,
		/// engine and suspensionPhysic through this object.
		/// </summary>
		public Engine engine;
		public GearBox gearBox;
		public Drive drive;

		// control
		public ControlState control;

		/// <summary>
		/// Entry 0 holds the peak-power sample of the engine and entries 1 and up hold upshift
		/// points, all as fractions of the torque table, filled by CalculateOptimalRatio.
		/// </summary>
		public float[] optimalRatios;

		// modificators
		public List<Modificator> modificators;

		/// <summary>
		/// Passed to each modificator in AddModificator; it stays null until SetRace is called.
		/// </summary>
		Race.Race race;
		/// <summary>
		/// Six grip-bonus slots, each handed out by GetGripBonusOffset; their sum is the bonus
		/// given to every wheel.
		/// </summary>
		int currentGripBonusOffset = 0;
		float[] gripBonusCollection = new float[6];
		/// <summary>
		/// Last skid state reported through onSkidChanged, so the event fires only on a change.
		/// </summary>
		bool skidInProgress;



		// constructor
		public CarPhysic(Cars.Car car, World world) : base(world) {
			this.car = car;


			// create suspension
			suspensionPhysic = new Suspension[4];


			// set mass
			mass = car.bodyMass;
			size = new Vector3 (1.45f, 1.39f, 4.08f);
			UpdateTensor ();


			/* next code for set basic suspension parametrs 
				becose we use only preselect car model, 
				may be when we decision add more cars, 
				we need to do set params from scripts 
				*/

			AxisParam backAxis = car.prefab.backAxis;
			AxisParam forwardAxis = car.prefab.forwardAxis;
			SuspensionParams backSuspension = car.backSuspension;
			SuspensionParams forwardSuspension = car.forwardSuspension;
			WheelParams backWheel = car.prefab.backWheel;
			WheelParams forwardWheel = car.prefab.forwardWheel;

			Vector3 bodyMassCenter = car.bodyMassCenter;

			// The local mount point is (±width, basePoint.y − mass centre y, basePoint.x − mass
			// centre z), so basePoint.x is read as the longitudinal position.
			for (int i = 0; i < 4; i++) {
				AxisParam axisParam = i < 2 ? backAxis : forwardAxis;
				SuspensionParams suspensionParams = i < 2 ? backSuspension : forwardSuspension;
				WheelParams wheelParam = i < 2 ? backWheel : forwardWheel;


				Suspension suspension = new Suspension (this, i, suspensionParams.configurable);

				suspension.SetSuspensionParams (
					suspensionParams.fixedHeight,
					suspensionParams.stroke,
					suspensionParams.stiffness,
					suspensionParams.damping,
					new Vector3 (i % 2 == 0 ? axisParam.width : -axisParam.width, axisParam.basePoint.y - bodyMassCenter.y, axisParam.basePoint.x - bodyMassCenter.z)
				);
		
				suspension.SetWheelParams (
					wheelParam.radius,
					wheelParam.tyreHeight,
					wheelParam.width,
					wheelParam.pressure);

				suspensionPhysic [i] = suspension;
			}


			// calculate distance base lenght
			baseLength = 4f;

			// calculate distonce base width
			baseWidth = 1.5f;


			// set update action
			onUpdate = OnUpdate;

			// connect this to car
			car.ConnectPhysic (this);


			// create and init engine
			engine = new Engine(car);
			// create gear box
			gearBox = new GearBox(car);

			// Engine peak torque is divided by the number of driven wheels (0.5 for two, 0.25 for
			// four); the result is used in the drive-moment weight below.
			float eforward = engine.maxTorque;

			DriveRatios dforward = engine.driveRatiosData;

			switch (this.car.driveType) {
			case DriveType.back:
				drive = new Drive_Back (this);

				eforward *= 0.5f;
				break;
			case DriveType.full:
				drive = new Drive_Full (this);

				// set suspension torque
				eforward *= 0.25f;


				break;
			case DriveType.front:
				drive = new Drive_Front (this);

				// set suspension torque
				eforward *= 0.5f;


				break;
			}
			//control
			control = default(ControlState);

			// Init subscribes to gearBox events, so it must run after the GearBox is created.
			engine.Init();

			// add car
			this.world.AddCar(this);


			// more forvard position
			position.y = 0.6f;


			// optimal ratios
			optimalRatios = new float[10];


			modificators = new List<Modificator> (10);


			// drive torque
			float driveTorqueWeight = dforward.load / eforward * 8;
			// Weight is load / per-wheel peak torque × 8; for example, load 400 with peak 200 on
			// back drive gives 400 / 100 × 8 = 32 for every wheel.
			for (int i = 0; i < 4; i++) {
				suspensionPhysic [i].SetDriveMoment(driveTorqueWeight);
			}
		}


		// class event isSkidChanged
		public event Action<bool> onSkidChanged;


		public void SetRace(Race.Race race) {
			this.race = race;
		}

		public void PrepareToRace() {
			gearBox.ApplaySkillLevel();
		}

		public void RestoreConsumables() {
			engine.RestoreConsumables();
		}


		public void SetDriverSkills(float skills) {
			gearBox.SetSkillsLevel(skills);

			gearBox.AddOptimalZoneParams(0, 0.14f * skills, 0.3f * skills);
		}

		/// <summary>
		/// Advances before returning, so the first call yields 1 and the sequence runs
		/// 1,2,3,4,5,0,1…; a seventh caller shares a slot with the first.
		/// </summary>
		public int GetGripBonusOffset() {
			currentGripBonusOffset++;
			currentGripBonusOffset = currentGripBonusOffset % gripBonusCollection.Length;
			return currentGripBonusOffset;
		}

		/// <summary>
		/// Stores this source's bonus and then sums all six slots, so each wheel receives the
		/// combined bonus, not just this one.
		/// </summary>
		public void SetGripBonus(float gripBonus, int offset) {
			gripBonusCollection[offset] = gripBonus;
			float overall = 0;
			for(int i = 0; i < gripBonusCollection.Length; i++) {
				overall += gripBonusCollection[i];
			}
			for(int i = 0; i < 4; i++) {
				suspensionPhysic[i].SetGripBonus(overall);
			}
		}

		/// <summary>
		/// A wheel-heating progress of 1 adds 0.1 to the car's base grip for all four wheels.
		/// </summary>
		public void SetHeatingProgress(float progress) {
			float heatingGripBonus = car.wheelsGrip + progress * 0.1f;
			for(int i = 0; i < 4; i++) {
				suspensionPhysic[i].SetGripCoeffecient(heatingGripBonus);
			}
		}


		public void SetNeutralSuspension() {
			Vector3 currentPos = position;
			float maxHeight = 0;
			for (int i = 0; i < suspensionPhysic.Length; i++) {
				Suspension suspension = suspensionPhysic[i];

				// Minimum height + 70% of stroke + disk radius + tyre height − mount height; the
				// tallest of the four becomes the body height, so no wheel starts below ground.
				float height = suspension.suspMiminalHeihgt + 
					suspension.suspStroke * 0.7f + 
						suspension.whlDiskRadius + 
							suspension.whlTireHeight - 
								suspension.basePoint.y;


				if(height > maxHeight) {
					maxHeight = height;
				}
			}

			position.y = maxHeight;
		}

		// prewarm
		public void Prewarm(int iteration = 150) {

			// Sets the shared world step to 0.01, and it stays at that value after return.
			velocity = Vector3.zero;

			world.timeStep = 0.01f;

			Vector3 currentPos = position;



			control.throttle = 0;

			SetNeutralSuspension();

			// without simulate flipping

			for (int i = 0; i < iteration; i++) {

				// clean suspension ang velocity

				for (int j = 0; j < suspensionPhysic.Length; j++) {
					// Wheel spin is cleared every iteration so that settling produces no drive or
					// rolling.
					suspensionPhysic [j].angularVelocity = 0;
				}

				// Gravity is added by hand each pass; CalculateSuspension then gets ignoreDump
				// true only on the first three iterations.
				ApplayAcceleration (World.gravity);

				// calculate suspension

				CalculateSuspension (i < 3);

				// fix velocity

				velocity.z = 0;
				// Horizontal velocity and yaw are removed each pass, so only vertical motion and
				// pitch or roll settle.
				velocity.x = 0;

				angularVelocity.y = 0;

				// integrate physic

				IntegratePhysic ();
			}

			// Restores the horizontal position from before the loop, leaving only the settled
			// height and tilt.
			for (int i = 0; i < suspensionPhysic.Length; i++) {
				suspensionPhysic [i].angularVelocity = 0;
			}

			position.x = currentPos.x;
			position.z = currentPos.z;
			velocity.z = 0;
			velocity.x = 0;
		}


		/// <summary>
		/// The modificator acts on the car at once and then goes on the list, where Update ticks it
		/// each step until it reports expired.
		/// </summary>
		public void AddModificator(Modificator modificator) {
			modificator.ApplayToCar (this, race);
			modificators.Add (modificator);
		}

		/// <summary>
		/// For each upshift the step ratio is gears[i]/gears[i−1]. Samples k from 15 to 100 are
		/// scanned for the first one where power in the next gear at round(k·ratio) reaches power
		/// at k; with no match the point is 1.0. For example, with ratio 0.7 and k 50, sample 35 is
		/// compared against sample 50.
		/// </summary>
		public void CalculateOptimalRatio() {
			optimalRatios = new float[gearBox.gearCount];
	
			for(int i = 1; i < optimalRatios.Length; i++) {
	
				float ratio = gearBox.gears [i] / gearBox.gears [i - 1];
		
				for(int k = 15; k <= 100; k++) {
		
					int rat = (int)((k * ratio) + 0.5f);
			
					float prevPower = engine.GetTorqueBySample(k) * k;
					float nextPower = engine.GetTorqueBySample(rat) * rat;
			
					if(nextPower >= prevPower || k == 100) {
						optimalRatios[i] = k / 100f;
						break;
					}
				}
			}

			float rate = 0;
			int index = 0;

			// Entry 0 is the sample from 15 to 99 with the largest torque × sample, which is the
			// peak-power point.
			for(int i = 15; i < 100; i++) {
				float power = engine.GetTorqueBySample(i) * i;

				if(power > rate) {
					rate = power;
					index = i;
				}
			}

			optimalRatios[0] = index / 100f;

			gearBox.UpdateOptimalRatiosData();
		}


		public void LockWheelsRotation(bool locked) {
			suspensionPhysic[0].blockAngularVelocity = locked;
			suspensionPhysic[1].blockAngularVelocity = locked;
			suspensionPhysic[2].blockAngularVelocity = locked;
			suspensionPhysic[3].blockAngularVelocity = locked;
		}


		// sink model with data
		public void SynchModel() {
			car.SetPosition(position);
			car.SetRotation(rotation);
		}


		/// <summary>
		/// Skid flags are ORed across the wheels and then cleared, so a skid persists only if a
		/// wheel sets isSkiding again before the next call.
		/// </summary>
		void OnUpdate () {
			Cars.Animator.Animator animater = car.animator;
			if (animater != null) {
				animater.Update (world.deltaTime);
			}

			bool checkSkid = suspensionPhysic [0].isSkiding || suspensionPhysic [1].isSkiding || suspensionPhysic [2].isSkiding || suspensionPhysic [3].isSkiding;

			if (skidInProgress != checkSkid) {
				skidInProgress = checkSkid;

				if(onSkidChanged != null) {
					onSkidChanged(skidInProgress);
				}
			}

			for (int i = 0; i < suspensionPhysic.Length; i++) {
				suspensionPhysic [i].isSkiding = false;
			}


			car.SetPosition (position);
			car.SetRotation (rotation);
			car.Update();
		}


		public void SinchronizeModel() {
			car.SetPosition(position);
			car.SetRotation(rotation);
		}


		public void Update() {

			// lood modificators
			if (modificators != null) {
				// Expired modificators are removed in place; i-- keeps the element that slides
				// into slot i from being skipped.
				for (int i = 0; i < modificators.Count; i++) {
					Modificator modificator = modificators [i];

					modificator.Update(world.timeStep);

					if(modificator.expired) {
						modificators.RemoveAt(i);
						i--;
					}
				}
			}

			// set throttle
			engine.throttle = control.throttle;

			// calculate nextframe
			engine.Update(world.timeStep);

			// update gearBox
			gearBox.Update(world.timeStep);

			// set drive moment
			drive.motorTorque = engine.torque * gearBox.gear;

			// set drive moment distribution
			drive.TorqueDistribution();

			// calculate suspension
			CalculateSuspension();

			// calculate driveRatio
			drive.RatioCalculation();

		}


		/// <summary>
		/// Steering sets the inner front wheel to the full angle and the outer to π/2 −
		/// atan((L·cot(steer) + W)/L), with L = 4 and W = 1.5. For a steer of 0.3 that gives 4·3.23
		/// = 12.93, then atan(14.43/4) = 1.30, so the outer wheel gets ≈0.27. A positive steer puts
		/// the full angle on wheel 2, a negative one on wheel 3.
		/// </summary>
		public void CalculateSuspension(bool ignoreDump = false) {

			// get steer angle and value back 	
			float steerValue = control.steerAngle;
			bool redirect = false;
			float steerAngle;
			float angle;
			float width;
			float alpha;
			float offset;

			// update steer angle
			if (steerValue != 0) {
				// check angle for position 

				// normalize angle back to front
				if(steerValue > 0) {
					steerAngle = steerValue;
				} else {
					redirect = true;
					steerAngle = -steerValue;
				}

				// calculate angle
				angle = 1.5707963f - steerAngle;

				// calculate width
				width = baseLength * Mathf.Tan(angle);

				// calculate alpha 
				alpha = Mathf.Atan((width + baseWidth) / baseLength);

				// calulate revert angle
				offset = 1.5707963f - alpha;

				if(redirect) {
					suspensionPhysic[3].steer = -steerAngle;
					suspensionPhysic[2].steer = -offset;
				} else {
					suspensionPhysic[2].steer = steerAngle;
					suspensionPhysic[3].steer = offset;
				}

			} else {
				suspensionPhysic[2].steer = suspensionPhysic[3].steer = 0;
			}

			// Speed blend factors: at speed 5, lowSpd is 0.75 and hightSpd is 0.25; from 20 upward
			// they are 0 and 1.
			float speedKm = velocity.magnitude;

			float lowSpd = 1 - (speedKm / 20);
			if (lowSpd < 0) {
				lowSpd = 0;
			}

			float hightSpd = speedKm / 20;
			if (hightSpd > 1) {
				hightSpd = 1;
			}


			// Adds a yaw rate against the steer value and damps yaw by 5% per call, both scaled by
			// hightSpd so they fade out at low speed.
			angularVelocity.y += (-steerValue * 0.07f) * hightSpd;


			// Drag along −forward that grows with the square of world-z velocity and keeps the
			// same direction whichever way the car moves.
			ApplayForce(forward * (-(velocity.z * velocity.z) * 0.6f));


			angularVelocity.y -= angularVelocity.y * 0.05f * hightSpd;

			// anty sliding
			float slidingAntyForceValue = ((mass * 10) * 0.8f) * hightSpd;

			// Sideways speed / 0.2, clamped to ±2, scales a force of mass × 8 × hightSpd. For
			// example, mass 1000 sliding at 0.1 at full speed gives 8000 × 0.5 = 4000 against
			// right.
			float lendth = Vector3.Dot(velocity, right);
			float frc = lendth / 0.2f;

			if(frc > 2) {
				frc = 2;
			} else if(frc < -2) {
				frc = -2;
			}

			slidingAntyForceValue *= frc;
			ApplayForce(right * -slidingAntyForceValue);


			// All four wheels get lowSpd, which is 1 when stopped and 0 from speed 20 upward.
			suspensionPhysic[0].sizeModif = suspensionPhysic[1].sizeModif = suspensionPhysic[2].sizeModif = suspensionPhysic[3].sizeModif = lowSpd;


			// calculate 
			for (int i = 0; i < suspensionPhysic.Length; i++) {
				suspensionPhysic[i].Update(world.timeStep, ignoreDump);
			}
		}


		/// <summary>
		/// Pressing LeftControl logs the stiffness share of back wheel 0 against front wheel 2; the
		/// two printed fractions sum to 1.
		/// </summary>
		public void DebugDrow() {
			if (!car.vidible) {
				return;
			}

			foreach(Suspension sus in suspensionPhysic) {
				sus.DebugDrow();
			}


			if(Input.GetKeyDown(KeyCode.LeftControl)) {
				float stiffness = suspensionPhysic[0].currentStiffness + suspensionPhysic[2].currentStiffness;
				Debug.Log(string.Format("eight destribution R/F {0:N2}/{1:N2}", suspensionPhysic[0].currentStiffness / stiffness, suspensionPhysic[2].currentStiffness / stiffness));
			}
		}


		/// <summary>
		/// rotationInv is recomputed alongside rotation because Body uses it to move torque axes
		/// into local space.
		/// </summary>
		public void Reset () {
			position = Vector2.zero;
			velocity = Vector3.zero;
			angularVelocity = Vector3.zero;
			rotation = Quaternion.identity;
			rotationInv = Quaternion.Inverse(rotation);

			gearBox.Reset();
			engine.DisableNitro();
		}


		// remove

		public void Remove() {
			world.RemoveCar(this);
		}
	}
}
