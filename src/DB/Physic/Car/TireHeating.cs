/*
 * Runs a burnout tire-heating minigame on a race member's car. The player's throttle moves
 * currentRatio up or down. After a ready point, a target ratio drifts between random thresholds,
 * and progress grows while currentRatio stays within optimalZone of that target. The zone narrows
 * as progress rises. The run ends after timeLast seconds or at full progress and reports the best
 * progress through onComplited. Each Update also pushes the driven wheels with forces and feeds
 * the BurnoutHeating effect. DetachCar hands the car back, after which Update does nothing.
 */
using System;
using UnityEngine;
using DB.Physic;
using DB.Cars;
using DB.Physic.Car;

namespace DB.Physic.Car {
    public class TireHeating {

        public float progress;

        public float maximumProgress;

        public float currentRatio;
        public float optimalRation;

        float changeThreshold;

        bool changeUp;

        public float throttle;

        public bool isOptimal;

        float _angle;

        DB.Race.RaceMember player;

        Suspension[] suspensions;

        Suspension[] freeSuspension;

        float dirChangeDelay;
        float dirChangeIntens;

        public float optimalZone;

        float optimalZoneMax;
        float optimalZoneMin;

        const float changeSpeedMul = 0.45f;

        public event Action<float> onComplited;

        public float timeLast;

        public bool ready;

        bool complited;

        float preheat;

        public Action onReady;

        float efficience = 1f;

        BurnoutHeating effect;

        public TireHeating(DB.Race.RaceMember player, HeatingParams heatingData) {
            this.player = player;
            optimalRation = 0.5f;

            // A random first drift direction for the target ratio.
            changeUp = UnityEngine.Random.value >= 0.5f;

            carPhysic = player.car.physic;

            // For back and full drive, suspensionPhysic 0 and 1 receive the spin and forces. For
            // front drive, 2 and 3 do.
            switch (carPhysic.drive.driveType) {
                case DriveType.back:
                    suspensions = new Suspension[] { player.car.physic.suspensionPhysic[0], player.car.physic.suspensionPhysic[1] };
                    freeSuspension = new Suspension[] { player.car.physic.suspensionPhysic[2], player.car.physic.suspensionPhysic[3] };
                    break;
                case DriveType.full:
                    suspensions = new Suspension[] { player.car.physic.suspensionPhysic[0], player.car.physic.suspensionPhysic[1] };
                    freeSuspension = new Suspension[] { player.car.physic.suspensionPhysic[2], player.car.physic.suspensionPhysic[3] };
                    break;
                case DriveType.front:
                    suspensions = new Suspension[] { player.car.physic.suspensionPhysic[2], player.car.physic.suspensionPhysic[3] };
                    freeSuspension = new Suspension[] { player.car.physic.suspensionPhysic[0], player.car.physic.suspensionPhysic[1] };
                    break;
            }


            UpdateThreshold();

            timeLast = 7f;

            carPhysic.LockWheelsRotation(true);

            effect = new BurnoutHeating(carPhysic);

            // A positive preheat becomes both the starting progress and the floor progress cannot
            // fall below.
            preheat = heatingData.preheat;
            if(preheat > 0) {
                progress = preheat;
                maximumProgress = preheat;
            }

            // Example: baseWidth 50 gives a max zone of 0.595 and a min of 0.119. A baseWidth of 5
            // gives 0.0595 and 0.0119, and the min is raised to 0.024.
            optimalZoneMax = heatingData.baseWidth * 0.011905f;
            optimalZoneMin = optimalZoneMax * 0.2f;
            if(optimalZoneMin < 0.024f)
                optimalZoneMin = 0.024f;
            optimalZone = optimalZoneMin;

            efficience = heatingData.efficiency;
        }

        public CarPhysic carPhysic {
            get;
            protected set;
        }

        void UpdateThreshold() {
            if(changeUp) {
                changeThreshold = UnityEngine.Random.Range(0.6f, 0.85f);
            } else {
                changeThreshold = UnityEngine.Random.Range(0.35f, 0.55f);
            }
        }

        /// <summary>
        /// Gives the throttle a push and forces a 0.01 s upshift out of neutral. Nulling carPhysic
        /// makes later Update calls return immediately.
        /// </summary>
        public void DetachCar() {
            carPhysic.control.throttle = 0.8f;
            carPhysic.gearBox.ChangeUp(true);
            carPhysic.LockWheelsRotation(false);
            carPhysic = null;
            effect.Detach();
        }

        public void Update () {
            if(carPhysic == null)
                return;
            
            float deltaTime = carPhysic.world.deltaTime;

            // Throttle moves the ratio at 0.45 per second in either direction, so a full sweep
            // from 0 to 1 takes about 2.2 s.
            if(complited == false) {
                if(throttle > 0) {
                    currentRatio += deltaTime * changeSpeedMul;
                } else {
                    currentRatio -= deltaTime * changeSpeedMul;
                }

                carPhysic.control.throttle = throttle * 0.4f;
            }

            if(currentRatio < 0)
                currentRatio = 0;

            if(currentRatio > 1)
                currentRatio = 1;

            // Maps the clamped 0–1 ratio onto engine speed from 60 up to the engine's maximum.
            carPhysic.engine.currentRatio = Mathf.Lerp(60, carPhysic.engine.maxRatios, currentRatio);

            if(ready == false) {
                optimalZone = optimalZoneMax * (1f - progress) + optimalZoneMin * progress;
                // ready takes the result of the comparison itself. On the first pass it becomes
                // true, the target's drift direction and threshold are re-rolled, and onReady
                // fires once.
                if(ready = (currentRatio > 0.5f - optimalZone*0.75f)) {
                    ready = true;
                    changeUp = UnityEngine.Random.value > 0.5;
                    UpdateThreshold();
                    if(onReady != null)
                        onReady();
                }
            }

            if(ready == true && complited == false) {
                // The target bounces between a random upper threshold of 0.6–0.85 and a lower one
                // of 0.35–0.55. Each crossing flips direction and picks a new threshold.
                if(changeUp) {
                    optimalRation += UnityEngine.Time.deltaTime * changeSpeedMul;
                    if(optimalRation >= changeThreshold) {
                        changeUp = !changeUp;
                        UpdateThreshold();
                    }
                } else {
                    optimalRation -= UnityEngine.Time.deltaTime * changeSpeedMul;
                    if(optimalRation <= changeThreshold) {
                        changeUp = !changeUp;
                        UpdateThreshold();
                    }
                }

                timeLast -= carPhysic.world.deltaTime;
                optimalZone = optimalZoneMax * (1f - progress) + optimalZoneMin * progress;
                // Example: at progress 0 with a max zone of 0.595, any ratio within ±0.595 of the
                // target counts. At progress 1 only ±optimalZoneMin does.
                isOptimal = currentRatio >= optimalRation - optimalZone && currentRatio <= optimalRation + optimalZone;
                if(isOptimal == true) {
                    progress += UnityEngine.Time.deltaTime * changeSpeedMul;
                } else {
                    progress -= UnityEngine.Time.deltaTime * 0.35f;
                    if(progress < preheat)
                        progress = preheat;
                }


                if(progress > 1)
                    progress = 1;
                if(progress < 0)
                    progress = 0;

                if(maximumProgress < progress)
                    maximumProgress = progress;

                // Completion is latched, so throttle is zeroed and the result is reported only
                // once.
                if(timeLast <= 0 || maximumProgress == 1) {
                    complited = true;
                    carPhysic.control.throttle = 0;
                    onComplited(maximumProgress);
                }
            }

            // Wheel spin speed grows sublinearly with ratio. A ratio of 1 gives 30, and 0.5 gives
            // about 22.7.
            float wsl= Mathf.Pow(currentRatio, 0.4f) * 30f;

            _angle += wsl * deltaTime;

            dirChangeDelay -= UnityEngine.Time.deltaTime;
            // Every 0.1–0.3 s a new split is drawn: a random value plus the car's signed yaw
            // divided by 15, clamped to 0–1. For example, a yaw of 15° or more pushes the split to
            // 1, sending all force to the first wheel.
            if(dirChangeDelay <= 0) {
                dirChangeDelay = UnityEngine.Random.Range(0.1f, 0.3f);
                dirChangeIntens = UnityEngine.Random.value;
                float eulare = carPhysic.rotation.eulerAngles.y;
                if(eulare < 180f) {
                    dirChangeIntens += eulare / 15f;
                } else {
                    dirChangeIntens += (eulare - 360f) / 15f;
                }

                if(dirChangeIntens < 0)
                    dirChangeIntens = 0;
                if(dirChangeIntens > 1)
                    dirChangeIntens = 1;
            }

            // Example: ratio 1, full throttle and maximumProgress 0.5 give 1*1*0.3*70000 = 21000.
            float power = currentRatio * (0.5f + 0.5f * throttle) * (0.2f + maximumProgress * 0.2f) * 70000f;

            Vector3 dir = new Vector3(0, -1, 1);

            Suspension suspension = suspensions[0];

            suspension.angle = _angle;
            suspension.angularVelocity = wsl;

            carPhysic.ApplayForceHandle(dir * power * dirChangeIntens, suspension.lastContactPoint);

            suspension = suspensions[1];

            suspension.angle = _angle;
            suspension.angularVelocity = wsl;

            // The two driven wheels share the force as dirChangeIntens and 1 - dirChangeIntens, so
            // together they always get the full power.
            carPhysic.ApplayForceHandle(dir * power * (1f - dirChangeIntens), suspension.lastContactPoint);


            effect.ratio = currentRatio;
            // After completion the effect's progress display drops to zero.
            if(complited == false) {
                effect.progress = maximumProgress;
            } else {
                effect.progress = 0;
            }

            effect.currentProgress = progress;

            effect.Update();
        }
    }
}
