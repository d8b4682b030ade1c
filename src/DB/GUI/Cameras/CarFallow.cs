/*
 * Positions a race camera around a car each frame from its physics state. CarFallow.Update
 * measures speed and a smoothed acceleration from CarPhysic and stores them in public fields. It
 * then updates the active FallowState, blends it toward a target state while a transition runs,
 * and adds the offsets of each additive state before writing camera position, rotation and field
 * of view. The states read the controller fields in their own Update, so their inputs come from
 * the measuring step earlier in the same frame. CarFinish is a separate controller that plays a
 * time-driven shot anchored on one wheel.
 */
using DB.Race;
using DB.Physic.Car;
using LanteTra.UI;
using LanteTra;
using UnityEngine;
using System.Collections.Generic;
using DB.Physic;
using LanteTra.Tools.Unity;

namespace DB.GUI.Cameras
{
    /// <summary>
    /// Owns the state blend and the acceleration history; each state receives this instance as
    /// controller and reads currentVelocity and currentAcceleration from it.
    /// </summary>
    public class CarFallow : CameraController
    {
        static CarFallow() {
        }

        /// <summary>
        /// Scale applied to the averaged acceleration before it is published; at 1 the average
        /// passes through unchanged.
        /// </summary>
        private float accelKoef = 1f;
        /// <summary>
        /// Magnitude of carPhysic.velocity from the latest Update, public so the states can read
        /// it.
        /// </summary>
        public float currentVelocity;
        /// <summary>
        /// Mean of the acceleration ring buffer times accelKoef; the states feed it into their
        /// curves.
        /// </summary>
        public float currentAcceleration;

        /// <summary>
        /// Speed from the previous Update, differenced with the current speed to get acceleration;
        /// it starts at 0, so the first frame counts the whole current speed as one change.
        /// </summary>
        private float pastVelocity;
        private DB.Race.Race race;
        private CarPhysic carPhysic;


        /// <summary>
        /// Ring buffer of recorded acceleration samples; currentAccelSample is the slot written
        /// next and wraps to 0 after the last slot.
        /// </summary>
        private float[] acceleration;
        private int currentAccelSample;
        /// <summary>
        /// The published acceleration is divided by this count, so slots not yet written pull the
        /// mean toward zero: one sample of 9 among 44 zeros averages 0.2.
        /// </summary>
        private const int samplesCount = 45;
        private float accelDelay;//сбрасывается каждые 0.03, что дает 30 записей в секунду

        /// <summary>
        /// True between the gearbox's switch start and switch end events; while set, each recording
        /// also shrinks the whole history.
        /// </summary>
        private bool fadeAccel;

        /// <summary>
        /// The regular chase view, built once and used as the target of the transition started in
        /// SwitchEnding.
        /// </summary>
        private StandartFallow fallowState;
        /// <summary>
        /// States whose values are added on top of the blended base view rather than replacing it.
        /// </summary>
        private List<FallowState> additionStates;

        /// <summary>
        /// currentState drives the view; targetState is read only while transitionInProgress is
        /// true and replaces currentState when the transition completes.
        /// </summary>
        private FallowState currentState;
        private FallowState targetState;

        private bool transitionInProgress;
        /// <summary>
        /// Seconds elapsed in the running transition, divided by transitionLength to get the blend
        /// factor.
        /// </summary>
        private float transitionProgress;
        private float transitionLength;

        /// <summary>
        /// Optional easing applied to the linear 0..1 blend factor; null keeps the blend linear.
        /// </summary>
        private AnimationCurve transitionCurve;

        public readonly World world;
        /// <summary>
        /// Mirrors the engine's nitro status event; while true each recorded acceleration sample is
        /// scaled by 1.5.
        /// </summary>
        private bool nitroEnabled;

        /// <summary>
        /// Subscribes to gearbox and engine events and builds the states before the first Update.
        /// The gearbox switch-end event gets two handlers: one clears fadeAccel, the other may
        /// start the move to the chase view.
        /// </summary>
        public CarFallow(DB.Race.Race race, CarPhysic carPhysic)
        {
            this.race = race;
            this.carPhysic = carPhysic;

            fallowState = new StandartFallow(race, carPhysic, this);
            acceleration = new float[samplesCount];

            carPhysic.gearBox.onSwitchStart += delegate (GearBox gbx) { fadeAccel = true; };
            carPhysic.gearBox.onSwitchEnd += delegate (GearBox gbx) { fadeAccel = false; };

            additionStates = new List<FallowState>(10);
            // Vibration and NitroEffect are added as additions from the start.
            additionStates.Add(new Vibration(race, carPhysic, this));
            additionStates.Add(new NitroEffect(race, carPhysic, this));

            // StartingFallow is the opening view and is reached only through currentState.
            currentState = new StartingFallow(race, carPhysic, this);
            carPhysic.gearBox.onSwitchEnd += SwitchEnding;
            carPhysic.engine.onNitroStatusChange += NitroStateChanged;

            world = race.world;
        }

        private void NitroStateChanged(bool nitroState)
        {
            nitroEnabled = nitroState;
        }

        /// <summary>
        /// Reacts only to a switch that ends in gear index 2; other gears leave the view unchanged.
        /// </summary>
        private void SwitchEnding(GearBox gbx)
        {
            if (gbx.gearIndex == 2)
            {
                // The Timer is given 0.5, a callback and a label. The callback starts a 2.2 second
                // eased transition to the chase view and asks the starting view to slide out,
                // checking the type first because currentState may already be another state.
                new Timer(0.5f, () =>
                {
                    TransitTo(fallowState, 2.2f, CurvesPrefab.smoothInertial);
                    if (currentState is StartingFallow)
                    {
                        ((StartingFallow)currentState).FadeOut();
                    }
                },"CarFallow.SwitchEnding");
            }            
        }

        /// <summary>
        /// Starts a blend from the current state to the given state over time seconds, resetting
        /// progress to 0. Calling it again mid-blend blends from currentState, not from the pose
        /// shown at that moment.
        /// </summary>
        private void TransitTo(FallowState state, float time, AnimationCurve transitionCurve = null)
        {
            targetState = state;
            transitionInProgress = true;
            transitionLength = time;
            transitionProgress = 0;
            this.transitionCurve = transitionCurve;
        }

        /// <summary>
        /// Order matters: speed and acceleration are measured first because the states read them.
        /// Then the base view is evaluated and blended, then additive states are summed, and only
        /// then is the camera written.
        /// </summary>
        public override void Update()
        {
            base.Update();
            float deltaTime = world.deltaTime;

            Vector3 p = Vector3.zero;
            Vector3 t = Vector3.zero;
            float f = 45f;
            float r = 0;
            float ptch = 0;


            float currentVelocity_ms = carPhysic.velocity.magnitude;
            currentVelocity = currentVelocity_ms;
            float deltaVelocity = currentVelocity_ms - pastVelocity;
            // Acceleration is this frame's change of speed divided by Time.deltaTime, while the
            // recording interval and state updates use world.deltaTime.
            float accel = deltaVelocity / Time.deltaTime;
            pastVelocity = currentVelocity_ms;


            // Frames between recordings still compute accel but discard it.
            accelDelay += deltaTime;
            if (accelDelay > 0.03) {
                accelDelay = 0;

                // Nitro makes the recorded sample 1.5 times larger, so 4 is stored as 6.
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
                // During a gear switch each recording multiplies the whole history by 0.9. After
                // seven recordings an old value is below half its size (0.9^7 is about 0.48), so
                // the acceleration reaction settles during the shift.
                if (fadeAccel)
                {
                    for (int i = 0; i < samplesCount; ++i)
                    {
                        acceleration[i] *= 0.9f;
                    }
                }
            }

            // The mean is recomputed over every slot each frame, but it only changes on frames
            // that write or fade samples.
            accel = 0f;

            for (int i = 0; i < samplesCount; ++i)
            {
                accel += acceleration[i];
            }

            accel /= (float)samplesCount;

            currentAcceleration = accel * accelKoef;

            // The current state is updated every frame, including during a transition, so both
            // ends of the blend stay live.
            currentState.Update(deltaTime);

            if (transitionInProgress)
            {
                transitionProgress += deltaTime;
                // Blend factor from elapsed time: after 1.1 s of a 2.2 s transition it is 0.5
                // before easing. It is clamped to 1 on the last frame, which also ends the
                // transition.
                float tp = transitionProgress / transitionLength;
                targetState.Update(deltaTime);
                if (tp >= 1)
                {
                    tp = 1;
                    transitionInProgress = false;
                }
                if (transitionCurve != null)
                {
                    // The curve is evaluated after clamping, so the last frame uses the curve's
                    // value at 1.
                    tp = transitionCurve.Evaluate(tp);
                }
                p = Vector3.Lerp(currentState.potition, targetState.potition, tp);
                t = Vector3.Lerp(currentState.target, targetState.target, tp);
                f = Mathf.Lerp(currentState.fow, targetState.fow, tp);
                r = Mathf.Lerp(currentState.roll, targetState.roll, tp);
                ptch = Mathf.Lerp(currentState.pitch, targetState.pitch, tp);
                // The last frame still renders the blend at factor 1 before the target becomes
                // current.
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
            // Each additive state's position and target are added to the blended ones, and its
            // fow, roll and pitch add to the blended values.
            for (int i = 0; i < additionStates.Count; ++i)
            {
                FallowState s = additionStates[i];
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
            // Pitch and roll are multiplied on the left of the look rotation, so they rotate about
            // world axes after the camera is aimed from p toward t.
            camera.rotation = Quaternion.Euler(ptch, 0, r) * Quaternion.LookRotation(t - p, Vector3.up);

            this.fov = f;


        }

    }

    /// <summary>
    /// Base for camera views. Each Update fills potition, target, fow, roll and pitch, which
    /// CarFallow uses as the whole view for the base state or adds as offsets for additions.
    /// </summary>
    public abstract class FallowState
    {
        public Vector3 potition;
        public Vector3 target;
        public float fow;
        public float roll;
        public float pitch;

        public readonly DB.Race.Race race;
        public readonly CarPhysic carPhysic;
        public readonly CarFallow controller;

        public FallowState(DB.Race.Race race, CarPhysic carPhysic, CarFallow controller)
        {
            this.race = race;
            this.carPhysic = carPhysic;
            this.controller = controller;
        }

        bool _expired = false;
        public bool expired { get { return this._expired; } }
        public virtual void Update(float dT){}
        public virtual void Expire(){}
    }

    /// <summary>
    /// Opening view at a fixed offset from the car in x and z with a fixed height, pulled back
    /// along z as acceleration grows, and able to slide away once FadeOut is called.
    /// </summary>
    public class StartingFallow : FallowState
    {
        public StartingFallow(DB.Race.Race race, CarPhysic carPhysic, CarFallow controller) : base(race, carPhysic, controller)
        {
            // The x coordinate of the third suspension's base point is used as the z offset for
            // both camera and target.
            wheelOffset = carPhysic.suspensionPhysic[2].basePoint.x;
            startCameraOffset = new Vector3(2.98f, 1.7f, wheelOffset - 1.35f);
        }

        private static AnimationCurve offset_Z_byAccel = Common.CurveDeserealize(
            "0:0:0.2029283:0.2029283;9.95:0.9877992:0.0003750883:0.0003750883"
            );

        private static AnimationCurve fov_byAccel = Common.CurveDeserealize(
            "0:60:2.230751:2.230751;10:70:0.05100437:0.05100437"
            );

        private float wheelOffset;
        private Vector3 startCameraOffset;
        private bool fadeOut;
        private float fadeoffset;

        public void FadeOut()
        {
            this.fadeOut = true;
        }

        public override void Update(float dT)
        {
            base.Update(dT);

            float velocity = controller.currentVelocity;
            float accel = controller.currentAcceleration;

            // Acceleration moves the camera back by the full curve value and the look target by
            // three quarters of it.
            float z_offset_byAccel = offset_Z_byAccel.Evaluate(accel);

            Vector3 carPosition = carPhysic.position;

            // Height is fixed at 1.7 rather than taken from the car, so only x and z follow the
            // car.
            potition = new Vector3(carPosition.x + startCameraOffset.x,
                startCameraOffset.y,
                carPosition.z + startCameraOffset.z - z_offset_byAccel
            );
            target = new Vector3(carPosition.x,
                0.55f,
                carPosition.z + wheelOffset - z_offset_byAccel * 0.75f
            );



            // The field of view comes only from acceleration here.
            fow = fov_byAccel.Evaluate(accel);


            if (fadeOut)
            {
                // fadeoffset grows by 2 per second of dT, and the running total is subtracted from
                // the freshly computed z. Half a second after FadeOut the camera sits 1 further
                // back.
                fadeoffset += dT * 2;
                potition.z -= fadeoffset;
            }
        }
    }

    /// <summary>
    /// Chase view at a world-axis offset from the car, behind it along -z and above it, with
    /// distance, height, look height and field of view driven by speed and acceleration curves.
    /// </summary>
    public class StandartFallow : FallowState
    {
        static AnimationCurve fov_Velocity = Common.CurveDeserealize(
            "0:60:0:0;80:70:0:0"
            );

        static AnimationCurve offset_Y_byVelocity = Common.CurveDeserealize(
        "0:0.85:0.002408903:0.002408903;79.5:0.92:0.0001663054:0.0001663054"
        );

        static AnimationCurve offset_Z_byVelocity = Common.CurveDeserealize(
        "0:4.017655:0.04707255:0.04707255;80:5.5:0:0"
        );

        static AnimationCurve offset_Z_byAccel = Common.CurveDeserealize(
        "0:0:0.0519697:0.0519697;10:0.5:0.03742603:0.03742603"
        );

        static AnimationCurve target_Y_byVelocity = Common.CurveDeserealize(
        "0:-0.2:0.02143968:0.02143968;60:0.3:0.00216049:0.00216049"
        );

        static AnimationCurve target_Y_byAccel = Common.CurveDeserealize(
        "0:0:0.05543943:0.05543943;10:0.35:0.005352256:0.005352256"
        );

        static AnimationCurve fow_bySpeed = Common.CurveDeserealize(
        "0:60:0.1441942:0.1441942;90:65:0.01027866:0.01027866"
        );

        static AnimationCurve fow_byAccel = Common.CurveDeserealize(
        "0:0:0.4006309:0.4006309;10:2:0.05100437:0.05100437"
        );

        public StandartFallow(DB.Race.Race race, CarPhysic carPhysic, CarFallow controller) : base(race, carPhysic, controller)
        {
        }

        public override void Update(float dT)
        {
            base.Update(dT);

            float velocity = controller.currentVelocity;
            // Acceleration is weighted up with speed: at velocity 18 it is multiplied by 1.5, at
            // 36 by 2.
            float accel = controller.currentAcceleration * (1f + velocity / (36f));

            Vector3 offset = Vector3.zero;
            offset.y = offset_Y_byVelocity.Evaluate(velocity);
            // Both z curves are subtracted, so more speed or acceleration moves the camera further
            // toward -z.
            offset.z = -offset_Z_byVelocity.Evaluate(velocity) - offset_Z_byAccel.Evaluate(accel);

            Vector3 carPosition = carPhysic.position;

            potition = carPosition + offset;
            target = carPhysic.position;


            // The look point starts at the car position and is raised by a speed term and an
            // acceleration term.
            target.y += target_Y_byVelocity.Evaluate(velocity) + target_Y_byAccel.Evaluate(accel);

            // Speed and acceleration each add their own field-of-view term.
            fow = fow_bySpeed.Evaluate(velocity) + fow_byAccel.Evaluate(accel);
        }
    }

    /// <summary>
    /// Additive shake. It writes the same vector to position and target, so the camera shifts while
    /// t - p, and with it the look direction, stays unchanged.
    /// </summary>
    public class Vibration : FallowState
    {
        static AnimationCurve magnetudeByVelocity = Common.CurveDeserealize(
            "5:0:0.001436888:0.001436888;80.20255:0.05038873:0.000204093:0.000204093"
            );

        static AnimationCurve vibrationByVelocity = Common.CurveDeserealize(
            "5:0:0.0001896089:0.0001896089;95:0.02:6.852135E-05:6.852135E-05"
            );

        static AnimationCurve timingByVelocity = Common.CurveDeserealize(
            "5:0.3:0.001436888:0.001436888;79.5:0.6:0.000204093:0.000204093"
            );

        private bool skid;
        private float time;

        public Vibration(DB.Race.Race race, CarPhysic carPhysic, CarFallow controller) : base(race, carPhysic, controller){
            carPhysic.onSkidChanged += SkidChanged;
        }

        private void SkidChanged(bool skidState)
        {
            this.skid = skidState;
        }

        public override void Update(float dT)
        {
            base.Update(dT);

            float velocity = controller.currentVelocity;

            // The phase advances at a speed-dependent rate, so the shake speeds up with the car.
            time += dT * timingByVelocity.Evaluate(velocity);

            // Shake axes come from the camera's current rotation, so the sway stays in the
            // camera's right and up plane.
            Quaternion rotation = controller.camera._rotation;

            Vector3 right = (rotation * Vector3.right);
            Vector3 up = (rotation * Vector3.up);

            // sin(5t + π/2) equals cos(5t); paired with sin(4t) on the other axis it traces a
            // looping path rather than a line.
            float sin1 = Mathf.Sin(5 * time + Mathf.PI/2);
            float sin2 = Mathf.Sin(4 * time);

            Vector3 sinPart = (sin1 * right + sin2 * up) * magnetudeByVelocity.Evaluate(velocity);

            // Random jitter inside a sphere whose radius depends on speed is added each frame.
            Vector3 randomPart = UnityEngine.Random.insideUnitSphere * vibrationByVelocity.Evaluate(velocity);


            sinPart += randomPart;

            if (skid)
            {
                // While skidding, extra jitter scaled by the environment time scale is added, with
                // its x part cut to 30%.
                Vector3 skidPart = UnityEngine.Random.insideUnitSphere * 0.03f * race.environment.timeScale;
                skidPart.x *= 0.3f;
                sinPart += skidPart;
            }

            this.potition = sinPart;
            this.target = sinPart;
        }
    }

    /// <summary>
    /// Additive state that widens the field of view and fades a full-screen glow while nitro is on.
    /// </summary>
    public class NitroEffect : FallowState
    {
        private TexturedRect nitroGlow;

        private bool nitroEnabled;
        private float nitroProgress;

        public NitroEffect(DB.Race.Race race, CarPhysic carPhysic, CarFallow controller) : base(race, carPhysic, controller)
        {
            carPhysic.engine.onNitroStatusChange += NitroStateChanged;

            // The glow fills the UI root and starts fully transparent.
            nitroGlow = new TexturedRect().
                SetSprite(Atlas.Get("race")["nitro_glow"], SpriteSetMode.textureAndSize).
                Style("width:100%;height:100%;").
                AppendToRoot() as TexturedRect;

            nitroGlow.color = new Color(1, 1, 1, 0);
        }

        private void NitroStateChanged(bool nitroState)
        {
            nitroEnabled = nitroState;
        }

        public override void Update(float dT)
        {
            base.Update(dT);

            if (nitroEnabled)
            {
                // Progress moves by 4 per second of Time.deltaTime and is clamped to 0..1, so a
                // full fade takes 0.25 s. At 0.5 the fov is raised by 2 and the glow alpha is 0.5.
                nitroProgress += Time.deltaTime * 4;
                if (nitroProgress > 1)
                {
                    nitroProgress = 1;
                }
            }
            else
            {
                nitroProgress -= Time.deltaTime * 4;
                if (nitroProgress < 0)
                {
                    nitroProgress = 0;
                }
            }

            fow = nitroProgress * 4;
            nitroGlow.color = new Color(1, 1, 1, nitroProgress);
            // Show and Hide are called only when visibility must change; the glow is hidden once
            // progress reaches 0.
            if (nitroGlow.realVisible && nitroProgress <= 0)
            {
                nitroGlow.Hide();
            }
            if (!nitroGlow.realVisible && nitroProgress > 0)
            {
                nitroGlow.Show();
            }
        }
    }

    /// <summary>
    /// Time-scripted finish shot aimed at a point near one wheel. progress counts seconds since the
    /// first Update, and each offset is read from a curve at that time.
    /// </summary>
    public class CarFinish : CameraController
    {
        private CarPhysic carPhysic;
        private AnimationCurve offsetCurve;
        private AnimationCurve offsetXCurve;
        private AnimationCurve offsetYCurve;
        private AnimationCurve vibrationOffset;

        public CarFinish(CarPhysic carPhysic)
        {
            this.carPhysic = carPhysic;

            offsetCurve = Common.CurveDeserealize(
                "0:-1.49116:0.9444401:0.9444401;1.375245:0.2743842:0.3095163:0.3095163;2.248497:0.2525052:-0.3102242:-0.3102242;3.463583:-0.1826212:-0.07263508:-0.07263508;3.993733:-0.1947481:0:0"
                );
            offsetXCurve = Common.CurveDeserealize(
                "0:-4.2:0:0;2.655454:-3.366873:1.036394:1.036394;3.85:-2.05:0.1282103:0.1282103"
                );
            offsetYCurve = Common.CurveDeserealize(
                "0:1.719884:0:0;3.45:0.8:0:0"
                );
            vibrationOffset = Common.CurveDeserealize(
                "0:0.065:0:0;2.65:0:0:0"
                );
        }

        float progress;
        public override void Update()
        {
            base.Update();
            progress += Time.deltaTime;

            // The fourth suspension (index 3) anchors the shot. Its base point is lowered by the
            // suspension and wheel measurements plus 0.2, then shifted along z by offsetCurve
            // before conversion to world space.
            Suspension suspension = carPhysic.suspensionPhysic[3];
            Vector3 worldPoint = suspension.basePoint;
            worldPoint.y -= suspension.suspMiminalHeihgt + suspension.suspCurrentStroke - suspension.whlDiskRadius - suspension.whlTireHeight + 0.2f;
            worldPoint.z += offsetCurve.Evaluate(progress);
            worldPoint = carPhysic.PointToWorld(worldPoint);

            // The camera sits at a world-axis offset from that point, using offsetCurve again in
            // world z minus 1, plus random jitter whose radius follows vibrationOffset.
            Vector3 cameraPoint = worldPoint + new Vector3(
                offsetXCurve.Evaluate(progress),
                offsetYCurve.Evaluate(progress),
                -1 + offsetCurve.Evaluate(progress)
            ) + UnityEngine.Random.insideUnitSphere * vibrationOffset.Evaluate(progress);

            camera.position = cameraPoint;
            // Aims straight at the anchor point with the default up vector; roll and fov are not
            // set here.
            camera.rotation = Quaternion.LookRotation(worldPoint - cameraPoint);
        }
    }
}
