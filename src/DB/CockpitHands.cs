/*
 * Animates the driver's hands in a cockpit view with Unity inverse kinematics. The hands hold a
 * steering wheel that shakes with speed and skidding, and one hand leaves the wheel to reach the
 * gear lever when the gearbox switches. InitModels instantiates the hand rig and hooks Update into
 * the IK solver's solve callback. SetCar must follow: until it runs, Update does nothing, and
 * SetCar places the rig, computes grip points from the car's cockpit parameters and subscribes to
 * gearbox and skid events. Each Update rolls the wheel by a vibration angle, picks hand targets
 * from the current routine and its phase, and sends them to the Animator as IK goals.
 */
using System;
using DB.Cars;
using DB.Physic.Car;
using LanteTra;
using LanteTra.Tools.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DB
{
	public class CockpitHands
	{
		/// <summary>
		/// Each gear-change routine runs three phases (reach, hold, return) and then falls back to
		/// steering.
		/// </summary>
		private enum Routine
		{
			undefined,
			steering,
			gearChange_Right,
			gearChange_Left
		}

		//data
		Routine currentRoutine;
		GameObject gameObject;
		Animator animator;
		IKSolver solver;
		Car targetCar;
		Transform handsTransform;
		Transform swheelTransform;

		/// <summary>
		/// Wheel shake shapes, picked at random. While vibrationIndex is -1 no curve plays and a
		/// continuous sine wobble is used instead.
		/// </summary>
		AnimationCurve[] vibrationCurves;
		AnimationCurve vibrationByVelocyty;

		/// <summary>
		/// Hashes of Animator float parameters, set to values between handsData.girth and 1.
		/// </summary>
		int helpRightHendOpenID;
		int helpLeftHendOpenID;
		CockpitCameraParams cameraData;
		CockpitHandsParams handsData;

		bool carInited;
		private int vibrationIndex = -1;
		Vector3 rightHandRV;
		Vector3 rightHandRVOffset;

		Vector3 leftHandRV;
		Vector3 leftHandRVOffset;

		Vector3 wheelAxis;
		Quaternion rightHandRotation;
        Quaternion leftHandRotation;
        Quaternion steerWheelAxisRotation;

		/// <summary>
		/// Seconds spent in the current phase. routinePhase runs from 0 to 2 and reaches 3 only at
		/// the moment Stear takes over.
		/// </summary>
		float routineProgress;
		int routinePhase;
		/// <summary>
		/// Set when the gearbox switch ends; phase 1 waits for it.
		/// </summary>
		bool gearReady;
		bool skidState;

        float vibrationLength;
        float vibrationProgress;
	    float vibrationAmplitude;

		Vector3 calculatedPosition;

		public CockpitHands()
		{
			helpRightHendOpenID = Animator.StringToHash("OpenRight");
			helpLeftHendOpenID = Animator.StringToHash("OpenLeft");

			vibrationCurves = new AnimationCurve[]
			{
				Common.CurveDeserealize(
					@"0:0:0.08572154:0.08572154;0.095:1:0.04285946:0.04285946;0.3986365:-0.5:0.2201113:0.2201113;0.725:0.4:0.2932549:0.2932549;0.9954338:0.001479387:-0.001461986:-0.001461986"),
				Common.CurveDeserealize(
					@"0:0:-7.758742:-7.758742;0.1306393:-0.3334236:10.78184:10.78184;0.375:1:0.848093:0.848093;0.8:-0.4:0.3683984:0.3683984;0.925:0.4:0.08533971:0.08533971;1:0:-0.001461986:-0.001461986"),
				Common.CurveDeserealize(@"0:0:-0.3140361:-0.3140361;0.1900519:0.2295913:0.02892324:0.02892324;0.35:-1:0.6258488:0.6258488;0.565:0:0.1315338:0.1315338"),
				Common.CurveDeserealize(
					@"0:0:-0.3140361:-0.3140361;0.07:0.69:0.02892324:0.02892324;0.325:0:0.1315338:0.1315338"),
				Common.CurveDeserealize(
					"0:0:-0.3140361:-0.3140361;0.09172481:-1.007409:0.02892324:0.02892324;0.225:0.25:0.1315338:0.1315338;0.3189232:-0.007027897:0:0")
			};

			vibrationByVelocyty = Common.CurveDeserealize(@"10:0:0.01595986:0.01595986;60:1:0.002193175:0.002193175");
		}

		#region scope
		/// <summary>
		/// The IK solver drives Update with Time.deltaTime, so the hands move only while the solver
		/// runs.
		/// </summary>
		public CockpitHands InitModels()
		{
			gameObject = GameObject.Instantiate(Resources.Load("misc/racer_hand")) as GameObject;
			animator = gameObject.GetComponent<Animator>();
			solver = gameObject.GetComponent<IKSolver>();
			solver.onIKSolve += i => { Update(Time.deltaTime); };
			
			handsTransform = gameObject.transform;
            Stear();
			return this;
		}


        public void Stear()
        {
            currentRoutine = Routine.steering;
        }

        /// <summary>
        /// Both parameters are ignored. The hand is chosen from the side of the hands position,
        /// with positive x using the left hand, and progress, phase and gearReady are reset.
        /// </summary>
        public void GearChange(bool left, float delay)
        {
            currentRoutine = handsData.position.x > 0 ? Routine.gearChange_Left : Routine.gearChange_Right;
            routineProgress = 0;
            routinePhase = 0;
            gearReady = false;
        }


		/// <summary>
		/// Grip points sit swRadius to either side of the wheel center and swHeight up. Each gets
		/// an offset of 0.03 along its roll direction and -0.067 in z. wheelAxis tilts from z
		/// toward y by swAngle: 0 degrees gives (0,0,1) and 90 gives (0,1,0). The car's cockpit
		/// model must contain a steer_wheel child.
		/// </summary>
		public CockpitHands SetCar(Car car)
		{
			targetCar = car;
			handsTransform.parent = car.partsHolderTransform;
			cameraData = car.cockpitCameraPosition;
			handsData = car.cockpitHandsParams;
			handsTransform.localPosition = handsData.position;

            rightHandRV = new Vector3(handsData.swRadius, handsData.swHeight,0);
            leftHandRV = new Vector3(-handsData.swRadius, handsData.swHeight, 0);

			wheelAxis = new Vector3(0, 1f*Mathf.Sin(handsData.swAngle*Mathf.Deg2Rad), 1f*Mathf.Cos(handsData.swAngle*Mathf.Deg2Rad));
            Vector3 vo1 = new Vector3(1 * Mathf.Cos(handsData.swRoll * Mathf.Deg2Rad),1 *Mathf.Sin(handsData.swRoll * Mathf.Deg2Rad), 0);
            rightHandRVOffset = new Vector3(vo1.x * 0.03f, vo1.y* 0.03f, -.067f);
            Vector3 vo2 = new Vector3(-1 * Mathf.Cos(handsData.swRoll*Mathf.Deg2Rad), 1 * Mathf.Sin(handsData.swRoll * Mathf.Deg2Rad), 0);
            leftHandRVOffset = new Vector3(vo2.x *0.03f, vo2.y *0.03f, -.067f);
            rightHandRotation = Quaternion.LookRotation(Vector3.forward, vo1);
            leftHandRotation = Quaternion.LookRotation(Vector3.forward, vo2);
			carInited = true;

			CarPhysic p = car.physic;
			// A switch to gear index 0 does not move a hand.
			p.gearBox.onSwitchStart += gbx =>
            {
                if(gbx.gearIndex != 0)
                    GearChange(false, 1f);
            };
			p.gearBox.onSwitchEnd += gbx =>
            {
                gearReady = true;
            };

			// Shortens the current vibration cycle so the next Update picks a new phase almost at
			// once.
			p.onSkidChanged += skidState =>
            {
                this.skidState = skidState;
                if (skidState)
                    vibrationLength = 0.01f;
            };

			swheelTransform = car.modelCockpit.gameObject.transform.Find("steer_wheel");
			swheelTransform.localPosition = handsData.swPosition;
			steerWheelAxisRotation = Quaternion.LookRotation(wheelAxis);
			return this;
		}

		public void Show()
		{
			if (gameObject)
			{
				gameObject.SetActive(true);
			}
		}

		public void Hide()
		{
			if (gameObject)
			{
				gameObject.SetActive(false);
			}
		}
		#endregion

		#region Update

		public void Update(float dT)
		{

			if (!carInited)
			{
				return;
			}
			
			Transform hTransform = targetCar.partsHolderTransform;
			Quaternion vibration = Quaternion.identity;

			// In curve mode the curve is sampled at progress/length, from 0 to 1. When it ends,
			// idle resumes for 0.03 s during a skid or 0.7–1.3 s otherwise.
			vibrationProgress += dT;

            if (vibrationIndex != -1)
            {
			 var vKoef = vibrationCurves[vibrationIndex].Evaluate(vibrationProgress/vibrationLength);
			    vibration = Quaternion.Euler(0, 0, vKoef*vibrationAmplitude);
                if (vibrationProgress >= vibrationLength)
                {
    				vibrationLength = skidState ? 0.03f : Random.Range(0.7f, 1.3f);
                    vibrationIndex = -1;
                    vibrationProgress = 0;
                }
            }
            else
            {
                // The idle wobble is a sine around z scaled by the speed curve (taken at 50 during
                // skids) times 0.4 degrees. When the idle time runs out, a random curve starts.
                // During a skid it lasts 0.5–0.8 s with 3–5 times the factor at 50; otherwise it
                // lasts 0.9–1.2 s with 0.8–3 times the factor at the current speed.
                vibration = Quaternion.Euler(0,0, Mathf.Sin(vibrationProgress*10)*vibrationByVelocyty.Evaluate(skidState ? 50f : targetCar.physic.velocity.magnitude)*0.4f);
                if (vibrationProgress >= vibrationLength)
                {
                    if (skidState)
                    {
                        vibrationLength =Random.Range(0.5f, 0.8f);
                        vibrationProgress = 0;
                        vibrationIndex = Random.Range(0, vibrationCurves.Length);
                        vibrationAmplitude = Random.Range(3f, 5f) * vibrationByVelocyty.Evaluate(50f);
                    }
                    else
                    {
                        vibrationLength = Random.Range(0.9f, 1.2f);
                        vibrationProgress = 0; 
                        vibrationIndex = Random.Range(0, vibrationCurves.Length);
                        vibrationAmplitude = Random.Range(0.8f, 3f) *vibrationByVelocyty.Evaluate(targetCar.physic.velocity.magnitude);
                    }
                }
            }

			// Vibration is applied after the axis rotation, so it rolls the wheel about its own
			// axis; the grips are multiplied by this rotation and follow it.
			Quaternion wheelRotation = steerWheelAxisRotation*vibration;
			swheelTransform.localRotation = wheelRotation;
			Vector3 leftHandTarget = Vector3.zero;
			Vector3 rightHandTarget = Vector3.zero;
			Quaternion leftHandTargetRotation = Quaternion.identity;
			Quaternion rightHandTargetRotation = Quaternion.identity;
			float rightHendWeight = 0f;
			float leftHendWeight = 0f;

			// Reset every frame to the position the car specifies.
			handsTransform.localPosition = handsData.position;

            // Targets are in the car's parts-holder space and are converted to world space when
            // sent to IK.
            switch (currentRoutine)
            {
                case Routine.steering:
                    {
                      
                        leftHandTarget = handsData.swPosition + wheelRotation * (leftHandRV + leftHandRVOffset);
                        rightHandTarget = handsData.swPosition + wheelRotation * (rightHandRV + rightHandRVOffset);
                        
                        leftHandTargetRotation = leftHandRotation;
                        rightHandTargetRotation = rightHandRotation;
                        rightHendWeight = 1f;
                        leftHendWeight = 1f;
                        animator.SetFloat(helpLeftHendOpenID, handsData.girth);
                        animator.SetFloat(helpRightHendOpenID, handsData.girth);
                    }
                    break;

                case Routine.gearChange_Right:
                    {
                        leftHandTarget = handsData.swPosition + wheelRotation * (leftHandRV + leftHandRVOffset);
                        rightHandTarget = handsData.swPosition + wheelRotation * (rightHandRV + rightHandRVOffset);

                        leftHandTargetRotation = leftHandRotation;
                        rightHandTargetRotation = rightHandRotation;
                        rightHendWeight = 1f;
                        leftHendWeight = 1f;
                        animator.SetFloat(helpLeftHendOpenID, handsData.girth);
                        switch (routinePhase)
                        {
                            // Phase 0 lasts 0.4 s with depth = progress/0.4. At 0.2 s, depth 0.5
                            // opens the hand halfway from girth to 1, shifts the grip point 0.075
                            // sideways and then moves it halfway toward the gear lever position.
                            case 0:
                                {
                                    var depth = routineProgress/0.4f;
                                    if (depth >= 1)
                                    {
                                        depth = 1;
                                        routinePhase++;
                                        routineProgress = 0;
                                    }

                                    animator.SetFloat(helpRightHendOpenID, Mathf.Lerp(handsData.girth, 1, depth));

									rightHandTarget.x += 0.15f*depth;

									rightHandTarget = Vector3.Lerp(rightHandTarget,
										handsData.gbxPosition, depth);
                                    rightHandTargetRotation = Quaternion.Lerp(
                                        rightHandTargetRotation,
                                        Quaternion.Euler(30f, 30f, 0), depth
                                        );
                                }
                                break;
                            // The hand stays on the lever until the gearbox reports that the
                            // switch has finished.
                            case 1:
                                {
                                    if (gearReady)
                                    {
                                        routineProgress = 0;
                                        routinePhase++;
                                    }

                                    rightHandTarget = handsData.gbxPosition;
                                    rightHandTargetRotation = Quaternion.Euler(30f, 30f, 0);
                                }
                                break;
                            // Phase 2 takes 0.4 s to bring the hand from a fixed point near the
                            // wheel back to its grip while the hand closes; at depth 1, Stear ends
                            // the routine.
                            case 2:
                                {
                                    var depth = routineProgress/0.4f;
                                    if (depth >= 1)
                                    {
                                        depth = 1;
                                        routinePhase++;
                                        routineProgress = 0;

                                        Stear();
                                    }

                                    animator.SetFloat(helpRightHendOpenID, Mathf.Lerp(1, handsData.girth, depth));

									rightHandTarget.x += 0.15f*(1f - depth);

									rightHandTarget =
										Vector3.Lerp(new Vector3(0.1f, .3f, handsData.swPosition.z - .2f), 
											rightHandTarget, depth);

                                    rightHandTargetRotation =
                                        Quaternion.Lerp(Quaternion.Euler(30f, 30f, 0), rightHandTargetRotation,
                                            depth);
                                }
                                break;
                        }

                    }
                    break;
                // Mirrors the right-hand routine for the left hand, shifting toward negative x.
                case Routine.gearChange_Left:
                    {
                        leftHandTarget = handsData.swPosition + wheelRotation*(leftHandRV + leftHandRVOffset);
                        rightHandTarget = handsData.swPosition + wheelRotation* (rightHandRV + rightHandRVOffset);;

                        leftHandTargetRotation = leftHandRotation;
                        rightHandTargetRotation = rightHandRotation;
                        rightHendWeight = 1f;
                        leftHendWeight = 1f;
                        animator.SetFloat(helpRightHendOpenID, handsData.girth);
                        switch (routinePhase)
                        {
                            case 0:
                                {
                                    var depth = routineProgress / 0.4f;
                                    if (depth >= 1)
                                    {
                                        depth = 1;
                                        routinePhase++;
                                        routineProgress = 0;
                                    }

                                    animator.SetFloat(helpLeftHendOpenID, Mathf.Lerp(handsData.girth, 1, depth));

									leftHandTarget.x -= 0.15f*depth;
									
									leftHandTarget = Vector3.Lerp(leftHandTarget,
										handsData.gbxPosition, depth);
                                    leftHandTargetRotation = Quaternion.Lerp(
                                        leftHandTargetRotation,
                                        Quaternion.Euler(30f, 30f, 0), depth
                                        );
                                }
                                break;
                            case 1:
                                {
                                    if (gearReady)
                                    {
                                        routineProgress = 0;
                                        routinePhase++;
                                    }

                                    leftHandTarget = handsData.gbxPosition;
                                    leftHandTargetRotation = Quaternion.Euler(30f, 30f, 0);
                                }
                                break;
                            case 2:
                                {
                                    var depth = routineProgress / 0.4f;
                                    if (depth >= 1)
                                    {
                                        depth = 1;
                                        routinePhase++;
                                        routineProgress = 0;

                                        Stear();
                                    }

                                    animator.SetFloat(helpLeftHendOpenID, Mathf.Lerp(1, handsData.girth, depth));

									leftHandTarget.x -= 0.15f*(1f - depth);

									leftHandTarget =
										Vector3.Lerp(new Vector3(0.1f, .3f, handsData.swPosition.z - .2f),
											leftHandTarget, depth);

                                    leftHandTargetRotation =
                                        Quaternion.Lerp(Quaternion.Euler(30f, 30f, 0), leftHandTargetRotation,
                                            depth);
                                }
                                break;
                        }

                    }
                    break;

            }
			// Added after the switch, so a phase reset to 0 starts the next frame at dT.
			routineProgress += dT;
			{
				animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHendWeight);
				animator.SetIKPosition(AvatarIKGoal.LeftHand, hTransform.TransformPoint(leftHandTarget));

				animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftHendWeight);
				animator.SetIKRotation(AvatarIKGoal.LeftHand, wheelRotation*leftHandTargetRotation);

				animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightHendWeight);
				animator.SetIKPosition(AvatarIKGoal.RightHand, hTransform.TransformPoint(rightHandTarget));

				animator.SetIKRotationWeight(AvatarIKGoal.RightHand, rightHendWeight);
				animator.SetIKRotation(AvatarIKGoal.RightHand, wheelRotation*rightHandTargetRotation);
			}

			// G starts a gear change without any gearbox event; phase 1 then waits until a gearbox
			// switch ends.
			if (Input.GetKeyDown(KeyCode.G))
			{
				GearChange(false, 0.3f);
			}

		}

		#endregion

	}


}
