/*
 * Drives a cockpit camera using the same frame pipeline as the chase camera. It measures speed and
 * a smoothed acceleration from CarPhysic and publishes them for its CockpitState views. It then
 * evaluates the base view, adds the offsets of the vibration and nitro states, and writes camera
 * position, rotation and field of view. The base view is BaseViewState, built from the car's
 * cockpit camera parameters. SetActive binds the base view's drag input only while this camera is
 * active.
 */
using System.Collections.Generic;
using DB.Cars;
using DB.Physic;
using DB.Physic.Car;
using DB.Race;
using LanteTra.UI;
using UnityEngine;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Cameras.Race.Cocpit
{
    /// <summary>
    /// Owns the cockpit state list; the states read currentVelocity, currentAcceleration and
    /// cameraParams from it.
    /// </summary>
    public class CarCockpit : CameraController
    {
        private float accelKoef = 1f;
        private DB.Race.Race race;
        private CarPhysic carPhysic;
        public readonly World world;

        public float currentVelocity;
        public float currentAcceleration;

        private float pastVelocity;
        private float accelDelay;
        private int currentAccelSample;
        private const int samplesCount = 45;
        private float[] acceleration;

        private bool nitroEnabled;
        private bool fadeAccel;

        private BaseViewState baseViewState;
        private CockpitState currentState;
        private CockpitState targetState;
        private List<CockpitState> additionStates;

        private AnimationCurve transitionCurve;
        private bool transitionInProgress;
        private float transitionProgress;
        private float transitionLength;

        /// <summary>
        /// Taken from the car when constructed; BaseViewState reads its position and curves every
        /// frame.
        /// </summary>
        public readonly CockpitCameraParams cameraParams;

        public CarCockpit(DB.Race.Race race, CarPhysic carPhysic)
        {
            this.race = race;
            this.carPhysic = carPhysic;

            this.acceleration = new float[samplesCount];

            Car car = carPhysic.car;

            this.cameraParams = car.cockpitCameraPosition;

            additionStates = new List<CockpitState>(10);
            additionStates.Add(new Vibration(race, carPhysic, this));
            additionStates.Add(new NitroEffect(race, carPhysic, this));

            world = race.world;

            // baseViewState is kept in its own field so SetActive can bind and unbind its events.
            currentState = baseViewState = new BaseViewState(race, carPhysic, this);

            // The switch-start and switch-end handlers mark the span during which recordings fade
            // the acceleration history.
            carPhysic.engine.onNitroStatusChange += delegate (bool state) { nitroEnabled = state; };
            carPhysic.gearBox.onSwitchStart += delegate (GearBox gbx) { fadeAccel = true; };
            carPhysic.gearBox.onSwitchEnd += delegate (GearBox gbx) { fadeAccel = false; };
        }

        /// <summary>
        /// BindEvents must run before UnbindEvents, since unbinding uses the root node that binding
        /// stores.
        /// </summary>
        public override void SetActive(bool active)
        {
            base.SetActive(active);

            if (active)
            {
                baseViewState.BindEvents();
            }
            else
            {
                baseViewState.UnbindEvents();
            }
        }

        public override void Update()
        {
            base.Update();

            float deltaTime = world.deltaTime;

            Vector3 p = Vector3.zero;
            Vector3 t = Vector3.zero;
            float f = 45f;
            float r = 0;
            float ptch = 0;


            // Acceleration is the speed change divided by Time.deltaTime. It is recorded into the
            // 45-slot ring only once more than 0.03 of world time has built up.
            float currentVelocity_ms = carPhysic.velocity.magnitude;
            currentVelocity = currentVelocity_ms;
            float deltaVelocity = currentVelocity_ms - pastVelocity;
            float accel = deltaVelocity / Time.deltaTime;
            pastVelocity = currentVelocity_ms;


            accelDelay += deltaTime;
            if (accelDelay > 0.03) {
                accelDelay = 0;

                if (nitroEnabled)
                {
                    accel *= 1.5f;
                }

                acceleration[currentAccelSample] = accel;
                currentAccelSample++;
                if (currentAccelSample >= samplesCount)
                {
                    currentAccelSample = 0;
                }
                // The cockpit fades the history faster than the chase view: at 0.87 per recording
                // a value halves in about five recordings (0.87^5 ≈ 0.50).
                if (fadeAccel)
                {
                    for (int i = 0; i < samplesCount; ++i)
                    {
                        acceleration[i] *= 0.87f;
                    }
                }
            }

            accel = 0f;

            for (int i = 0; i < samplesCount; ++i)
            {
                accel += acceleration[i];
            }

            // Mean over all 45 slots, so slots not yet written count as zero.
            accel /= (float)samplesCount;

            currentAcceleration = accel * accelKoef;

            currentState.Update(deltaTime);

            if (transitionInProgress)
            {
                transitionProgress += deltaTime;
                float tp = transitionProgress / transitionLength;
                targetState.Update(deltaTime);
                if (tp >= 1)
                {
                    tp = 1;
                    transitionInProgress = false;
                }
                if (transitionCurve != null)
                {
                    tp = transitionCurve.Evaluate(tp);
                }
                p = Vector3.Lerp(currentState.potition, targetState.potition, tp);
                t = Vector3.Lerp(currentState.target, targetState.target, tp);
                f = Mathf.Lerp(currentState.fow, targetState.fow, tp);
                r = Mathf.Lerp(currentState.roll, targetState.roll, tp);
                ptch = Mathf.Lerp(currentState.pitch, targetState.pitch, tp);
                if (!transitionInProgress)
                {
                    currentState = targetState;
                }
            }
            else
            {
                p = currentState.potition;
                t = currentState.target;
                f = currentState.fow;
                r = currentState.roll;
                ptch = currentState.pitch;
            }
            // Cockpit vibration and nitro offsets are summed onto the base view.
            for (int i = 0; i < additionStates.Count; ++i)
            {
                CockpitState s = additionStates[i];
                s.Update(deltaTime);
                p += s.potition;
                t += s.target;
                f += s.fow;
                r += s.roll;
                ptch += s.pitch;
                if (s.expired)
                {
                    additionStates.RemoveAt(i);
                    i--;
                }
            }

            camera.position = p;
            // Pitch and roll multiply from the left, rotating about world axes after the camera is
            // aimed from p toward t; BaseViewState supplies the roll.
            camera.rotation = Quaternion.Euler(ptch, 0, r) * Quaternion.LookRotation(t - p, Vector3.up);
            this.fov = f;
        }
    }

    /// <summary>
    /// Base for cockpit views; each Update fills the pose fields that CarCockpit uses as the base
    /// view or adds as offsets.
    /// </summary>
    public abstract class CockpitState
    {
        public Vector3 potition;
        public Vector3 target;
        public float fow;
        public float roll;
        public float pitch;

        public readonly DB.Race.Race race;
        public readonly CarPhysic carPhysic;
        public readonly CarCockpit controller;

        public CockpitState(DB.Race.Race race, CarPhysic carPhysic, CarCockpit controller)
        {
            this.race = race;
            this.carPhysic = carPhysic;
            this.controller = controller;
        }

        bool _expired = false;
        public bool expired { get { return this._expired; } }
        public virtual void Update(float dT) { }
        public virtual void Expire() { }
    }
}
