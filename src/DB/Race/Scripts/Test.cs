/*
 * Scripted race that plays back keyframed car motion during the start and the finish.
 * race_onStateChanged builds the curves and sets cameras, locks and controllers on each state
 * change. Update advances a shared progress clock that UpdateAnimations or the finish block
 * evaluates. While the race is in progress, Update records reaction, to100 and finish times for
 * both members; once the member at index 0 finishes, it decides the winner and ends the race.
 */
using DB.Cars;
using DB.GUI;
using UnityEngine;
using LanteTra.Tools.Unity;
using LanteTra.UI;

namespace DB.Race.Scripts
{
    public class Test:Script
    {
        /// <summary>
        /// One curve per animated channel, all evaluated at the same progress time; fields not
        /// assigned for a phase stay null.
        /// </summary>
        private struct CarAnimation
        {
            public AnimationCurve
                positionZ,
                positionX,
                rotationY,
                torqueX,
                torqueZ,
                throttle,
                steer;
        }

        Swoosh swoosh;

        /// <summary>
        /// Entry i animates race.members[i]; the array holds two entries.
        /// </summary>
        CarAnimation[] animation;
        /// <summary>
        /// Seconds since the current animated phase began. It resets to 0 at the finish and jumps
        /// to 10 when leaving startPrepare.
        /// </summary>
        float progress;

        /// <summary>
        /// World position of wheel 2's base point on the previous finish frame, used to derive how
        /// fast that wheel rolls.
        /// </summary>
        Vector3 laspPos;

        public Test(Race race)
            :base(race)
        {

        }

        void race_onStateChanged(RaceState pastState, RaceState newState)
        {
            #region prepare
            // Jumping to time 10 snaps the cars to their final start poses. The second call sees
            // no position change, so deltaZ is 0 and the wheels stop spinning instead of keeping
            // the large speed caused by the jump.
            if (pastState == RaceState.startPrepare)
            {
                progress = 10;
                UpdateAnimations();
                UpdateAnimations();
            }
            #endregion
            #region newState
            switch (newState)
            {
                case RaceState.startPrepare:
                    #region CameraAnimation

                    animation = new CarAnimation[2];
                    // CarAnimation is a struct, so storing it in animation[0] copies it, and
                    // reusing animationData for animation[1] leaves the first entry unchanged.
                    var animationData = new CarAnimation();
                    animationData.positionZ = Common.CurveDeserealize("-0.01282029:-15.5841:-0.04048613:-0.04048613;1.34513:-3.514028:7.068344:7.068344;1.997573:-1.6:0.1822093:0.1822093");
                    animationData.torqueX = Common.CurveDeserealize("1.401585:0:0:0;1.501585:79.73655:0:0;2.046422:79.73655:0:0;2.146422:0:0:0");
                    animationData.torqueZ = Common.CurveDeserealize("11.28412:0.1145656:0:0;11.3949:29.29678:-0.9340568:-0.9340568;11.47313:29.48115:0:0;11.58153:-0.1093769:0:0");
                    animationData.throttle = Common.CurveDeserealize("0:0.5427633:0:0;1.497764:0.5439417:0:0;1.774777:0.002090517:0:0;6.877131:0:0:0;7.255666:0.8636219:0:0;7.766253:0.0007654216:0:0;8.280493:0.8699965:0:0;8.622593:0.01087496:0:0");
                    animation[0] = animationData;

                    animationData.positionZ = Common.CurveDeserealize("4.394332:-14.88259:29.67146:29.67146;4.774747:-6.548074:7.390199:7.390199;5.984682:-1.500:0.3704691:0.3704691");
                    animationData.torqueX = Common.CurveDeserealize("5.737009:0:0:0;5.908674:28.61601:0:0;6.104238:0:-7.634794:-7.634794");
                    animationData.torqueZ = Common.CurveDeserealize("7.776582:0.1145656:0:0;7.860054:28.61601:-68.93883:-68.93883;7.974656:0.2291313:-7.634794:-7.634794;8.173357:1.09323:31.98967:31.98967;8.267863:29.22579:0:0;8.374924:-0.1093769:0:0");
                    animationData.throttle = Common.CurveDeserealize("1.999094:0.03051853:0:0;3.030285:0.8162724:0:0;4.254454:0.8020947:0:0;4.988469:0.01005745:0:0;10.38762:0.006734772:0:0;11.13765:0.9838786:0:0;11.98174:0.007029551:0:0");
                    animation[1] = animationData;


                    // When the camera preparation finishes, its callback moves the race into
                    // classicStartProcess.
                    race.environment.cameraController = new GUI.Cameras.MapPrepare(race, () =>
                    {
                        race.SetState(RaceState.classicStartProcess);
                    });

                    // Member 0's gearbox is reset and its velocity zeroed, and the wheels of both
                    // cars are locked from rotating.
                    race.members[0].physic.gearBox.Reset();
                    race.members[0].physic.velocity = Vector3.zero;
                    race.members[0].physic.LockWheelsRotation(true);
                    if (race.members[1] != null)
                    {
                        race.members[1].physic.LockWheelsRotation(true);
                    }

                    SoundManager.PlayIntarface("race.amb_vozglas_langth");
                    #endregion
                    break;
                case RaceState.classicStartProcess:
                    #region CameraAnimation

                    // Rotation stays locked for both cars until the ended state unlocks it.
                    race.members[0].physic.LockRotation(true);
                    if (race.members[1] != null)
                        race.members[1].physic.LockRotation(true);

                    swoosh = new DB.Cars.Swoosh(race.members[0].physic);
                      
                    #endregion
                    break;
                case RaceState.ended:
                    #region CameraAnimation
                    // Only member 0 gets a finish animation, replacing its start entry; the ended
                    // branch of Update reads it, not UpdateAnimations.
                    var b = new CarAnimation();
                    var emiter = new SkidSmokeEmitter(race.members[0].physic);
                    b.positionZ = Common.CurveDeserealize("-0.001536675:401.664:29.9853:29.9853;2.977339:435.1654:0.1822093:0.1822093");
                    b.positionX = Common.CurveDeserealize("0:4.2:0:0;2.987469:-0.01592544:0:0");
                    b.rotationY = Common.CurveDeserealize("-0.003046177:-0.03983688:0:0;0.5762638:-3.911186:-22.44817:-22.44817;1.667887:-73.36295:1.007026:1.007026;2.990648:-44.70335:12.37904:12.37904");
                    b.steer = Common.CurveDeserealize("-0.03122868:0.2098961:0:0;0.281244:4.560605:47.99754:47.99754;0.8799587:47.05127:13.33654:13.33654;1.429548:45.71297:-29.05241:-29.05241;2.139374:-37.34398:-16.94374:-16.94374;2.972836:-40.70281:0:0");
                    b.throttle = Common.CurveDeserealize("0:1:0:0;1.3:0:-1.420049:-1.420049");
                    race.enableUserControl = false;
                    animation[0] = b;


                    race.environment.cameraController = new GUI.Cameras.CarFinish(race.members[0].physic);

                    // Wheels 2 and 3 have their angular velocity blocked, since the ended branch
                    // sets their spin itself from the car's movement.
                    race.members[0].physic.suspensionPhysic[2].blockAngularVelocity = true;
                    race.members[0].physic.suspensionPhysic[3].blockAngularVelocity = true;
                    race.members[0].physic.LockRotation(false);
                    if (race.members[1] != null)
                    {
                        race.members[1].physic.LockRotation(false);
                    }
                    // With rotation unlocked and the transform locked, the ended branch of Update
                    // writes position and rotation directly each frame.
                    race.members[0].physic.LockTransform(true);

                    progress = 0;
                    #endregion
                    break;
            }
            #endregion
        }
       
        private void UpdateAnimations()
        {
            var player = race.members[0];
            
            var state = race.state;
            var members = race.members;
            for (int i = 0; i < animation.Length; ++i)
            {
                if (race.members[i] == null)
                    continue;

                var physic = members[i].physic;
                var data = animation[i];

                var lastZpos = physic.position.z;
                physic.position.z = data.positionZ.Evaluate(progress);
                // Lane offset comes from the index: i = 0 gives x = 4.25, and i = 1 gives x =
                // -4.25.
                physic.position.x = (1 - (i << 1))*4.25f;

                // Forward speed from this frame's scripted move, which each wheel's radius turns
                // into angular velocity. Example: 0.5 m in a 0.02 s frame is 25 m/s, or 83.3 rad/s
                // on a 0.3 m wheel.
                var deltaZ = (physic.position.z - lastZpos)/Time.deltaTime;

                var physicValues = physic.suspensionPhysic;

                for (int wheel = 0; wheel < 4; ++wheel)
                {
                    physicValues[wheel].angularVelocity = deltaZ / physicValues[wheel].currentWhlRadius;
                }

                physic.SynchModel();

                // Curve values are multiplied by 1000 before being applied as torque about x and
                // z.
                physic.ApplayTorque(new Vector3(data.torqueX.Evaluate(progress) * 1000, 0, data.torqueZ.Evaluate(progress) * 1000));
                physic.control.throttle = data.throttle.Evaluate(progress);
            }
        }


        public override void Update(float dT)
        {
            base.Update(dT);

            if (race.members == null)
                return;

            var player = race.members[0];
            var state = race.state;
            var members = race.members;

            Debug.Log(state);
            switch (state)
            {
                case RaceState.startPrepare:
                    // Advances with Unity's Time.deltaTime, not the dT argument.
                    progress += Time.deltaTime;
                    UpdateAnimations();
                    break;
                case RaceState.ended:
                    #region finish
                    progress += Time.deltaTime;

                    var playerPhysic = members[0].physic;
                    var playerAnimation = animation[0];
                    
                    playerPhysic.position.x = playerAnimation.positionX.Evaluate(progress);
                    playerPhysic.position.z = playerAnimation.positionZ.Evaluate(progress);

                    var eulerR = playerPhysic.rotation.eulerAngles;
                    // Only the yaw comes from the curve; pitch and roll keep the current
                    // rotation's values, and rotationInv is kept as the inverse of the new
                    // rotation.
                    eulerR.y = playerAnimation.rotationY.Evaluate(progress);
                    var newRot = Quaternion.Euler(eulerR);

                    playerPhysic.velocity = Vector3.zero;
                    playerPhysic.rotation = newRot;
                    playerPhysic.rotationInv = Quaternion.Inverse(newRot);
                    // The steer curve holds degrees, while the controller takes radians.
                    playerPhysic.control.steerAngle = playerAnimation.steer.Evaluate(progress) * Mathf.Deg2Rad;
                    var wheelPos = playerPhysic.PointToWorld(playerPhysic.suspensionPhysic[2].basePoint);
                    
                    // Distance the wheel base point moved along the wheel's forward direction
                    // since the last frame. Divided by time and radius it becomes spin, which is
                    // copied to both wheels 2 and 3.
                    var delta = Vector3.Dot(wheelPos - laspPos, playerPhysic.suspensionPhysic[2].forwardDirection);
                    laspPos = wheelPos;

                    playerPhysic.suspensionPhysic[3].angularVelocity = playerPhysic.suspensionPhysic[2].angularVelocity = delta / Time.deltaTime / playerPhysic.suspensionPhysic[2].currentWhlRadius;
                    
                    playerPhysic.SynchModel();
                    #endregion
                    break;
                case RaceState.inProgress:

                    for (int i = 0; i < 2; ++i)
                    {
                        var member = race.members[i];
                        if (member == null)
                            continue;

                        var physic = member.physic;
                        var progressState = member.progress;

                        // Reaction is stored on the first frame the clutch is seen engaged; a
                        // negative value means it has not been recorded yet.
                        if (physic.gearBox.clutch && progressState.reaction < 0)
                        {
                            progressState.reaction = stateTime;
                        }

                        if (physic.velocity.z > 27.7777f && progressState.to100 < 0)
                        {
                            // Recorded once, when forward speed first exceeds 27.7777, with up to
                            // ±0.0075 s of random jitter.
                            progressState.to100 = stateTime + Random.Range(-0.0075f, 0.0075f);
                        }

                        var pos = physic.position;

                        // Finish time is interpolated back to the line. At z = 403.25 and 20 m/s,
                        // dif is -1 and time is -0.05, so raceTime is stateTime - 0.05.
                        if (pos.z > 402.25f && !member.progress.raceEnded)
                        {
                            member.progress.raceEnded = true;
                            var dif = -(pos.z - 402.25f);
                            var  time = dif / member.physic.velocity.z;
                            member.progress.raceTime = stateTime + time;
                        }

                        // Called inside the member loop, so it runs once per present member each
                        // frame.
                        swoosh.Update();
                    }


                    if (race.members[0].progress.raceEnded)
                    {
                        if (race.members[1] != null && !race.members[1].progress.raceEnded)
                        {
                            // If member 1 has not finished, its time is projected forward: being
                            // 10 m short at 25 m/s adds 0.4 s.
                            var dif = -(race.members[1].physic.position.z - 402.25f);
                            var time = dif / race.members[1].physic.velocity.z;
                            race.members[1].progress.raceTime = stateTime + time;
                        }

                        // A missing opponent counts as a win for member 0, and equal times count
                        // as a loss.
                        if (race.members[1] == null || race.members[0].progress.raceTime < race.members[1].progress.raceTime)
                        {
                            SoundManager.PlayIntarface("race.race_win", 0.7f);
                            race.members[0].progress.winner = true;
                        }
                        else
                        {
                            SoundManager.PlayIntarface("race.race_lose", 0.7f);
                            race.members[0].progress.winner = false;
                        }

                        race.EndRace(race.members[0].progress.winner);
                        MusicManager.Disable(true);
                    }
                    break;
            }
        }
    }
}
