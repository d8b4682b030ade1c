/*
 * Simulates one wheel's suspension and tire per physics step. It measures the distance along the
 * car's down axis from the mount point to the world plane y = 0, turns the resulting travel into a
 * spring-plus-damper force, and estimates tire squash from that force and the air pressure. It
 * then applies drive, brake and sideways friction forces at the contact point through the owning
 * CarPhysic. Wheel spin is tracked here, either locked to ground speed or allowed to slip when
 * drive force exceeds grip. Parameters arrive through setters and two car events, and index below
 * 2 selects the back settings. DebugDrow visualises the state left by the last Update.
 */
using LanteTra.Develop;
using UnityEngine;
using LanteTra.Tools;
using DB.Cars;
using DB.Physic.Car.Modificators;
using LanteTra.Tools.Unity;
using DB.Progress;

namespace DB.Physic.Car
{
	public class Suspension
	{
		
		public bool isSkiding;
		/// <summary>
		/// Starts with no drive torque, a drive moment of 1 and a neutral grip bonus;
		/// driveMomentInv is kept as a reciprocal so Update can multiply instead of divide.
		/// </summary>
		public Suspension (CarPhysic car, int index, bool configurable)
		{
			this.car = car;
			this.index = index;
			this.configurable = configurable;
			
			sideFriction = Common.CurveDeserealize ("0:0:1.519536:1.519536;1.48467:1.488659:0.003918315:0.05417995;2.518344:0.8173196:0:0");
			
			motorTorque = 0;
			driveMoment = 1f;
			driveMomentInv = 1f/driveMoment;
			gripCoeffecient = 0.2f;
			
			car.car._LAGACY_onSettingsSwitched += SuspensionSettingChanged;
			car.car.onParamsChanged += CarParamsChanged;

			gripBonus = 1;
		}
		
		void CarParamsChanged (ParamsChangedMask mask)
		{
			// On a suspension change, reloads height, stroke, stiffness, damping and configurable
			// from the car; wheels 0 and 1 read backSuspension, the others forwardSuspension.
			if ((mask & ParamsChangedMask.suspension) != 0){
				SuspensionParams sp = index < 2 ? car.car.backSuspension : car.car.forwardSuspension;
				
				suspMiminalHeihgt = sp.fixedHeight;
				suspStroke = sp.stroke;
				suspStiffness = sp.stiffness;
				suspDamphing = sp.damping;

				configurable = sp.configurable;
			}
		}

		void SuspensionSettingChanged (CarSettings settings, SettingsChangedMask mask)
		{
			// After CarParamsChanged turns configurable off, player setting changes are ignored
			// here.
			if (!configurable) return;
			
			// Player settings override only the minimal height: lengthBack for index below 2,
			// lengthFrwd otherwise.
			if ((mask & SettingsChangedMask.suspension) != 0){
				if (index < 2)
					suspMiminalHeihgt = settings.suspension.lengthBack;
				else
					suspMiminalHeihgt = settings.suspension.lengthFrwd;
			}
		}
		
		public void SetWheelParams (float diskR, float tireHeight, float width, float pressure)
		{
			whlDiskRadius = diskR;
			whlTireHeight = tireHeight;
			whlWidth = width;
			whlAirPressure = pressure;
		}
		
		public void SetSuspensionParams(float mheight, float stroke, float stiffness, float daphing, Vector3 basePoint)
		{
			suspMiminalHeihgt = mheight;
			suspStroke = stroke;
			suspStiffness = stiffness;
			suspDamphing = daphing;
			this.basePoint = basePoint;
		}
		
		public void SetGripCoeffecient(float grip)
		{
			gripCoeffecient = grip;
		}
				
		public void SetGripBonus(float bonus)
		{
			// The argument is an offset from 1: 0 gives a multiplier of 1, and 0.3 gives 1.3.
			gripBonus = 1f + bonus;
		}
						
		public void SetDriveMoment(float moment)
		{
			driveMoment = moment;
			// A moment of 0 makes the inverse infinite.
			driveMomentInv = 1f/moment;
		}
		
		public void SetTargetLength(float length)
		{
			targetLength = length;
		}
		
		/// <summary>
		/// Reuses steerRotation from the last Update rather than recomputing it, so the drawing
		/// matches the last simulated step.
		/// </summary>
		public void DebugDrow ()
		{
			Vector3 basePoint = car.PointToWorld(this.basePoint);
			
			Vector3 forwardDir = -car.up;
			Vector3 rightDir = car.forward;
			
			if (steer != 0){
				rightDir = steerRotation*rightDir;
			}

			Vector3 sidewaysDir = Vector3.Cross(rightDir, forwardDir);
			
			Vector3 groundPoint = basePoint + forwardDir*targetLength;
			
			Debug.DrawLine(basePoint, groundPoint, new Color(1f, 0.7058824f, 0.627451f));
			Debug.DrawRay(groundPoint, rightDir*0.15f, new Color(1f, 0.7058824f, 0.627451f));
			Debug.DrawRay(groundPoint, rightDir*-0.15f, new Color(1f, 0.7058824f, 0.627451f));
			Debug.DrawRay(groundPoint, sidewaysDir*0.15f, new Color(1f, 0.7058824f, 0.627451f));
			
			Debug.DrawRay(groundPoint + forwardDir*0.05f, rightDir*-0.15f, new Color(1f, 0.7058824f, 0.627451f));
			Debug.DrawRay(groundPoint + forwardDir*0.05f, rightDir*0.15f, new Color(1f, 0.7058824f, 0.627451f));
			
			
			//Damping x3000 , Suffnes x3000
			
			float str = 1f/3000f;
			
			Vector3 dstart = groundPoint + rightDir*0.02f;
			Debug.DrawLine(dstart, dstart + -forwardDir*currentStiffness*str, new Color(0,1,0));
			Debug.DrawRay(dstart, sidewaysDir*currentSideSlip, new Color(0,0,1));
			
			dstart += rightDir*0.01f;
			Debug.DrawLine(dstart, dstart + -forwardDir*currentDump*str, new Color(0,0,1));
			Debug.DrawRay(dstart, sidewaysDir*currentSideForce*str, new Color(0,1,0));

			Debug.DrawLine(basePoint + rightDir*0.05f, basePoint - rightDir*0.05f,  new Color(0.3f, 1f, 0.3f));
			Debug.DrawLine(basePoint + rightDir*0.05f + forwardDir*suspMiminalHeihgt, basePoint - rightDir*0.05f + forwardDir*suspMiminalHeihgt ,  new Color(0.3f, 1f, 0.3f));
			Debug.DrawLine(basePoint + rightDir*0.05f, basePoint + rightDir*0.05f + forwardDir*suspMiminalHeihgt,  new Color(0.3f, 1f, 0.3f));
			Debug.DrawLine(basePoint - rightDir*0.05f, basePoint - rightDir*0.05f + forwardDir*suspMiminalHeihgt,  new Color(0.3f, 1f, 0.3f));
			
			float curlen = suspCurrentStroke/5f;
			// Draws the spring as five zigzag segments spanning the current stroke below the
			// minimal height.
			for (int i=0; i<5; i++){
				Debug.DrawLine(basePoint + forwardDir*(suspMiminalHeihgt + curlen*i) - rightDir*0.03f,
							   basePoint + forwardDir*(suspMiminalHeihgt + curlen*i + curlen) + rightDir*0.03f,
					            new Color(0.3f, 1f, 0.3f));
			}
			
			Debug.DrawLine(basePoint + rightDir*0.01f + forwardDir*(suspMiminalHeihgt + suspCurrentStroke),
			               basePoint - rightDir*0.01f + forwardDir*(suspMiminalHeihgt + suspCurrentStroke), new Color(0.3f, 1f, 0.3f));

			Debug.DrawLine(basePoint + forwardDir*0.01f + forwardDir*(suspMiminalHeihgt + suspCurrentStroke),
			               basePoint - forwardDir*0.01f + forwardDir*(suspMiminalHeihgt + suspCurrentStroke), new Color(0.3f, 1f, 0.3f));
			
			Debug.DrawLine(basePoint + rightDir*0.05f + forwardDir *(suspMiminalHeihgt + suspStroke),
			               basePoint - rightDir*0.05f + forwardDir *(suspMiminalHeihgt + suspStroke), new Color(0.3f, 1f, 0.3f));

			float wheelH = suspMiminalHeihgt + suspCurrentStroke;
			
			Vector3 cstart = basePoint + forwardDir*wheelH + rightDir*whlDiskRadius;
			// Rim and tire outlines are 31-point polylines around the wheel centre; 6.2831 is 2π.
			for (int i=0; i<=30; i++){
				Vector3 cend = basePoint + forwardDir*wheelH + 
					rightDir*(whlDiskRadius * Mathf.Cos(6.2831f*i/30f)) + 
					forwardDir*(whlDiskRadius * Mathf.Sin(6.2831f*i/30f));
				
				Debug.DrawLine(cstart, cend, new Color(0.3f, 1f, 1f));
				cstart = cend;
			}
			float r = whlDiskRadius+whlTireHeight;
			cstart = basePoint + forwardDir*wheelH + rightDir*r;
			for (int i=0; i<=30; i++){
				Vector3 cend = basePoint + forwardDir*wheelH + 
					rightDir *((whlDiskRadius+whlTireHeight) * Mathf.Cos(6.2831f*i/30f)) + 
					forwardDir*((whlDiskRadius+whlTireHeight) * Mathf.Sin(6.2831f*i/30f));
				
				Debug.DrawLine(cstart, cend, new Color(0.3f, 1f, 1f));
				cstart = cend;
			}
			if (whlPenetration > 0)
			{
				
				// Chord half-width of the flattened contact patch: with r = 0.3 and penetration
				// 0.03, cos = 0.9 and w = 0.3 × √0.19 ≈ 0.13.
				float cosa = (r-whlPenetration)/r;
				float w = Mathf.Sqrt(1-cosa*cosa)*r;
				
				Vector3 bsp = basePoint + forwardDir*wheelH + forwardDir * whlDiskRadius + forwardDir * (whlTireHeight - whlPenetration);
				Debug.DrawLine(bsp + rightDir*w, bsp - rightDir*w, new Color(1, 0.3f, 0.3f));
			}
		}
		
		public void Update (float deltaTime, bool ignoreDemp = false)
		{
			// The down axis is −car.up; the rolling direction is car.forward turned by steer, in
			// radians, around that axis.
			Vector3 basePoint = car.PointToWorld(this.basePoint);  // St
			Vector3 forwardDir = -car.up; //Sn    
			Vector3 rightDir = car.forward; //Sf
			
			if (steer != 0){
				steerRotation = Quaternion.AngleAxis(steer*Mathf.Rad2Deg, forwardDir);
				rightDir = steerRotation*rightDir;
			}
			else
				steerRotation = Quaternion.identity;
			
			// Published so other code can read the steered rolling direction.
			forwardDirection = rightDir;
			
			Vector3 sidewaysDir = Vector3.Cross(rightDir, forwardDir);
					
			// Если подвеска висит, то дальше не считаем
			if (forwardDir.y >= 0) return;
			
			// Distance along the down axis to the plane y = 0; a mount at height 0.5 with an axis
			// y of −0.98 gives about 0.51.
			targetLength = -basePoint.y / forwardDir.y;

			Vector3 worldUp = Vector3.up;
							
			Vector3 groundPoint = basePoint+forwardDir*targetLength;
			
			bool landed = true;
			
			float wheelH = whlDiskRadius+whlTireHeight;
			
			// Extension of the suspension: with targetLength 0.8, minimal height 0.2, wheel radius
			// 0.35 and penetration 0.02, stroke is 0.27.
			float stroke = targetLength - suspMiminalHeihgt - wheelH + whlPenetration;
			
			// Stores the unclamped negative stroke, which is positive when the wheel would sit
			// below the ground.
			needOffset = -stroke;
			
			// A negative stroke means full compression, so it is clamped and reported as a hit
			// against static geometry at the ground point.
			if (stroke < 0){
				stroke = 0;
				car.HitStaticCollider(groundPoint, worldUp);
			}
			
			// Past full travel the wheel leaves the ground: no ground forces are applied, and the
			// spring force below becomes 0.
			if (stroke > suspStroke) {
				landed = false;
				stroke = suspStroke;
			}

			// A shrinking stroke, meaning compression, gives a positive dStroke, so damping adds
			// to the spring force; ignoreDemp zeroes it.
			float dStroke =  pastStroke - stroke;
			pastStroke = stroke;

			currentDump = ignoreDemp ? 0 : dStroke / deltaTime * suspDamphing;

			// The force grows as stroke shrinks: with suspStroke 0.3 and stroke 0.27 it is 0.03 ×
			// stiffness.
			float suspForce = (suspStroke - stroke)*suspStiffness;
			
			// Tire squash: c = √(1 − (2F / (pressure × width))²), or 0 when that exceeds 1; F =
			// 1000, pressure 20000 and width 0.2 give c ≈ 0.866 and, with a wheel radius of 0.35,
			// a penetration of about 0.047.
			float ccc = 2*suspForce / (whlAirPressure*whlWidth);
			float tst = 1 - ccc*ccc;
			
			float c = Mathf.Sqrt(tst);
			
			if (tst < 0)
				c = 0;
			
			whlPenetration = wheelH - c*wheelH;
			
			// Penetration is capped at 70% of tire height, then moved only 20% toward the new
			// value per step, so 0.047 from 0 becomes about 0.009.
			if (whlPenetration > whlTireHeight*0.7f)
				whlPenetration = whlTireHeight*0.7f;
			
			whlPenetration = Mathf.Lerp(pastPen, whlPenetration, 0.2f);
			// The smoothed penetration feeds back into the next step's stroke and into the rolling
			// radius below.
			pastPen = whlPenetration;
			
			suspCurrentStroke = stroke;
			currentStiffness = suspForce;
			currentWhlRadius = whlDiskRadius+whlTireHeight - whlPenetration;
			
			this.landed = landed;
			if (landed)
			{
				Vector3 groundVelocity = car.VelocityAtWorldPoint(groundPoint);
				lastContactPoint = groundPoint;
				
				float forceWithDump = suspForce + currentDump;
				// Cosine of the car's tilt, so the vertical support fades as the car rolls over
				// and is 0 at 90°.
				float power = Vector3.Dot(worldUp, car.up);
				
				car.ApplayForce(worldUp*(forceWithDump*power), groundPoint);
				
				// Spin rate that matches ground speed along the rolling direction; a positive
				// dangular means the wheel turns faster than the ground.
				float g_angularVelocity = Vector3.Dot(groundVelocity, rightDir) / (currentWhlRadius);
				
				float dangular = angularVelocity - g_angularVelocity;
				
				currentTraction = 0;
				
				if (motorTorque != 0)
				{
					float torqueForce = motorTorque / currentWhlRadius;
					
					// Load times grip times bonus: a load of 4000 with grip 0.2 and bonus 1 gives
					// 800.
					float gripForce = forceWithDump * gripCoeffecient * gripBonus;
					
					// Excess drive force divided by 12000 feeds the curves; a torque force of 2000
					// against grip 800 gives a ratio of 0.1. Extra spin is smoothed as (new + 8 ×
					// old) / 9, and traction is capped at grip.
					if (torqueForce > gripForce) {
						float overForce = torqueForce - gripForce;
						float overForceratio = overForce/12000f;

						float extraVelocity = overratioByOverforce.Evaluate(overForceratio)*30f;
						aditionAngularVelocity = (extraVelocity + aditionAngularVelocity*8) / 9;
						angularVelocity = g_angularVelocity + aditionAngularVelocity;
						
						torqueForce = gripForce;
						isSkiding = true;
						skidValue = skidByOverforce.Evaluate(overForceratio/2f);
						
					}else if (torqueForce < -gripForce){
						// With strong negative torque, the excess slows the wheel through the
						// drive-moment inverse, and traction is capped at −grip.
						float overForce = torqueForce + gripForce;
						angularVelocity += overForce * currentWhlRadius * driveMomentInv * deltaTime;
						torqueForce = -gripForce;
						isSkiding = true;
					}else{
						// Within grip, extra spin decays 5% per step and leftover grip pulls the
						// spin toward ground speed, snapping to it when the correction would
						// overshoot.
						aditionAngularVelocity = aditionAngularVelocity * 0.95f;
						if (dangular > 0)
						{
							float exradiyspeed1 = gripForce - torqueForce;
							if (exradiyspeed1 > 0)
							{
								float exforce1 = exradiyspeed1 * currentWhlRadius;
								float exacceleration1 = exforce1 * driveMomentInv * deltaTime;
								
								if (exacceleration1 > dangular)
								{
									angularVelocity = g_angularVelocity;
								}
								else{
									angularVelocity -= exacceleration1;
								}
							}
						}
						if (dangular < 0)
						{
							float exradiyspeed = gripForce + torqueForce;
							if (exradiyspeed > 0)
							{
								float exforce = exradiyspeed * currentWhlRadius;
								float exacceleration = exforce * driveMomentInv * deltaTime;
								
								if (exacceleration > dangular)
								{
									angularVelocity = g_angularVelocity;
								}
								else{
									angularVelocity += exacceleration;
								}
							}
						}
					}					
					
					car.ApplayForce(rightDir * torqueForce, groundPoint);
					currentTraction = torqueForce;
					
				}else if (breakTorque != 0){
					
					// Braking applies only without motor torque and uses 90% of the load as its
					// grip limit; exceeding it clamps the force and locks the wheel spin to 0.
					float gripForce = forceWithDump*0.90f;
					
					float breakForce = breakTorque / currentWhlRadius;
					if (breakForce > gripForce)
					{
						breakForce = gripForce;
						angularVelocity = 0;
					}
					
					// The brake force opposes the sign of ground-matched spin.
					if (g_angularVelocity > 0)
					{
						car.ApplayForce(rightDir * -breakForce, groundPoint);
					}
					else 
					{
						car.ApplayForce(rightDir * breakForce, groundPoint);
					}
				}
				else
				{
					// Free rolling makes the wheel follow ground speed; while blockAngularVelocity
					// is set, the spin is kept and skidding is read from skidValue.
					if (!blockAngularVelocity)
					{
						angularVelocity = g_angularVelocity;
						isSkiding = false;
						skidValue = 0;
					}else
					{
						isSkiding = skidValue > 0.05f;
					}

					
				}
				
				currentSideSlip = Vector3.Dot(groundVelocity, sidewaysDir);

				float absSideSlip = currentSideSlip > 0 ? currentSideSlip : -currentSideSlip;

				// Side force is the friction curve at the absolute slip, times the damped load,
				// times sizeModif, and is then signed against the slip.
				currentSideForce = sideFriction.Evaluate(absSideSlip) * (suspForce + currentDump) * sizeModif;
				
				if (currentSideSlip > 0)
					currentSideForce = -currentSideForce;
				
				car.ApplayForce(sidewaysDir * currentSideForce, groundPoint);
			}
			
			// Skipped only by the early return for a non-downward axis; airborne wheels keep
			// turning at their last spin.
			angle += angularVelocity*deltaTime;
			
		}
		
		public void UpdateEffects ()
		{
		}
		
		/// <summary>
		/// Static and shared by every wheel; both curves take the over-force ratio computed in
		/// Update.
		/// </summary>
		private static AnimationCurve overratioByOverforce = Common.CurveDeserealize("0:0:2.402613:2.402613;1:1:-0.02745193:-0.02745193");
		
		private static AnimationCurve skidByOverforce = Common.CurveDeserealize("0.0009132419:0.004439135:2.995071:2.995071;1:1:-0.006504941:-0.006504941");

		public Vector3 basePoint;
		
		public float suspMiminalHeihgt;
		public float suspStroke;
		public float suspStiffness;
		public float suspDamphing;

		public float targetLength;
		
		public float whlDiskRadius;
		public float whlTireHeight;
		public float whlWidth;
		public float whlAirPressure;
		
		public float whlPenetration;

		//Динамика
		public float suspCurrentStroke;
		public float currentDump;
		/// <summary>
		/// Previous step's stroke, used for the damping velocity.
		/// </summary>
		public float pastStroke;
		public float currentStiffness;
		public float currentWhlRadius;
		
		public float currentSideSlip;
		public float currentSideForce;

		
		public float needOffset;
		
		public float steer;
		public Quaternion steerRotation;
		
		CarPhysic car;
		
		AnimationCurve sideFriction;

		public float driveMoment;
		public float driveMomentInv;
		public float motorTorque;
		public float breakTorque;
		public float currentTraction;
		
		public float angle;
		public float angularVelocity;
		
		public float aditionAngularVelocity;
		public bool blockAngularVelocity;

		/// <summary>
		/// Scales the side friction force and starts at 0 until assigned.
		/// </summary>
		public float sizeModif;

		public Vector3 lastContactPoint;
		
		public Vector3 forwardDirection;
		
		int index;
		
		bool configurable;
		
		float gripCoeffecient;
		float gripBonus = 1;
		
		public float skidValue = 0;
		
		/// <summary>
		/// Previous step's penetration, the starting point of the 20% smoothing.
		/// </summary>
		float pastPen;
		
		public bool landed;
	}
}
