/*
 * Splits the drive moment that CarPhysic.Update sets over the driven wheels' motorTorque, but only
 * while the gear box clutch is engaged; otherwise those wheels get zero. RatioCalculation then
 * averages a pair of wheel angular speeds, multiplies by the gear ratio and stores the result as
 * the engine's currentRatio. Once a shift is complete it also starts a clutch blend, 0.8 s long in
 * gear index 1 and 0.3 s otherwise.
 */
using UnityEngine;
using DB.Cars;

namespace DB.Physic.Car {
	public abstract class Drive {
		protected CarPhysic carPhisic;
		
		public float motorTorque;
		public readonly DriveType driveType;

		public Drive (CarPhysic carPhisic, DriveType driveType) {
			this.carPhisic = carPhisic;
			this.driveType = driveType;
		}
		public virtual void TorqueDistribution() {}
		public virtual void RatioCalculation() {}
	}
	
	public class Drive_Back : Drive {
		public Drive_Back (CarPhysic carPhisic) : base(carPhisic, DriveType.back) {}
		public override void TorqueDistribution() {
			Suspension[] wheels = carPhisic.suspensionPhysic;
			if (carPhisic.gearBox.clutch) {
				float moment = motorTorque * 0.5f;
				
				// When the nose points up past 0.2, torque is scaled by ((0.5 − up) / 0.3)²,
				// clamped at zero. An up value of 0.35 keeps 25%, and 0.5 or more cuts drive
				// entirely.
				float upDir = carPhisic.forward.y;
				
				if (upDir > 0.2f) {
					float frc = (0.5f - upDir) / 0.3f;
					if (frc < 0) {
						frc = 0;
					}
					frc *= frc;
					moment *= frc;
				}
				
				wheels [0].motorTorque = moment;
				wheels [1].motorTorque = moment;
			} else {
				wheels [0].motorTorque = 0;
				wheels [1].motorTorque = 0;
			}
		}
		
		public override void RatioCalculation () {
			GearBox gearBox = carPhisic.gearBox;
			if (gearBox.clutch) {
				Suspension[] wheels = carPhisic.suspensionPhysic;
				float ratio = (wheels [0].angularVelocity + wheels [1].angularVelocity) * 0.5f;
				ratio *= gearBox.gear;
				
				if (gearBox.switchingComplited) {
					carPhisic.engine.LockClutch (ratio, gearBox.gearIndex == 1 ? 0.8f : 0.3f);
				}
				
				carPhisic.engine.currentRatio = ratio;
			}
		}
	}
	
	public class Drive_Full : Drive {
		public Drive_Full (CarPhysic carPhisic) : base(carPhisic, DriveType.full) {}
		public override void TorqueDistribution() {
			Suspension[] wheels = carPhisic.suspensionPhysic;
			if (carPhisic.gearBox.clutch) {
				// The split follows the axles' average spin: back 30 and front 10 give shares of
				// 0.75 and 0.25. The split is even when the sum is zero.
				float backAngular = (wheels [0].angularVelocity + wheels [1].angularVelocity) * 0.5f;
				float forwardAngular = (wheels [2].angularVelocity + wheels [3].angularVelocity) * 0.5f;

				float backTorque = (backAngular + forwardAngular) != 0 ? backAngular / (backAngular + forwardAngular) : 0.5f;
				float forwardTorque = 1 - backTorque;

				float moment =  0.5f;
				
				float upDir = carPhisic.forward.y;
				
				if (upDir > 0.2f) {
					float frc = (0.5f - upDir) / 0.3f;
					if (frc < 0) {
						frc = 0;
					}
					frc *= frc;
					moment *= frc;
				}
				
				// Scales the motorTorque field itself, so a later reader sees the halved and
				// pitch-reduced value.
				motorTorque *= moment;
				
				backTorque *= motorTorque;
				forwardTorque *= motorTorque;

				wheels [0].motorTorque = forwardTorque;
				wheels [1].motorTorque = forwardTorque;
				wheels [2].motorTorque = backTorque;
				wheels [3].motorTorque = backTorque;
			} else {
				wheels [0].motorTorque = 0;
				wheels [1].motorTorque = 0;
				wheels [2].motorTorque = 0;
				wheels [3].motorTorque = 0;
			}
		}
		public override void RatioCalculation () {
			GearBox gearBox = carPhisic.gearBox;
			if (gearBox.clutch) {
				Suspension[] wheels = carPhisic.suspensionPhysic;
				// Engine speed is taken from wheels 0 and 1 here, the same pair as back drive.
				float ratio = (wheels [0].angularVelocity + wheels [1].angularVelocity) * 0.5f;
					ratio *= gearBox.gear;
				
				if (gearBox.switchingComplited) {
					carPhisic.engine.LockClutch (ratio, gearBox.gearIndex == 1 ? 0.8f : 0.3f);
				}
				
				carPhisic.engine.currentRatio = ratio;
			}
		}
	}

	public class Drive_Front : Drive {
		public Drive_Front (CarPhysic carPhisic) : base(carPhisic, DriveType.front) {}
		public override void TorqueDistribution() {
			Suspension[] wheels = carPhisic.suspensionPhysic;
			if (carPhisic.gearBox.clutch) {
				// Front drive gives each of wheels 2 and 3 half the moment, with no pitch
				// reduction.
				float moment = motorTorque * 0.5f;

				wheels [2].motorTorque = moment;
				wheels [3].motorTorque = moment;
			} else {
				wheels [2].motorTorque = 0;
				wheels [3].motorTorque = 0;
			}
		}
		
		public override void RatioCalculation () {
			GearBox gearBox = carPhisic.gearBox;
			if (gearBox.clutch) {
				Suspension[] wheels = carPhisic.suspensionPhysic;
				float ratio = (wheels [2].angularVelocity + wheels [3].angularVelocity) * 0.5f;
				ratio *= gearBox.gear;
				
				if (gearBox.switchingComplited) {
					carPhisic.engine.LockClutch (ratio, gearBox.gearIndex == 1 ? 0.8f : 0.3f);
				}
				
				carPhisic.engine.currentRatio = ratio;
			}
		}
	}


}
