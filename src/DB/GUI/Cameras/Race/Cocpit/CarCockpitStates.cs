/*
 * Provides the cockpit view states. BaseViewState places the camera at the car's cockpit point,
 * shifts it with acceleration curves and rolls it with the car's tilt. A finger drag turns its
 * look direction, which eases back to center after release. Vibration adds a speed-dependent shake
 * and NitroEffect a field-of-view boost with a screen glow; CarCockpit adds both on top of the
 * base view.
 */
using DB.Cars;
using DB.Physic;
using DB.Physic.Car;
using DB.Race;
using LanteTra;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Cameras.Race.Cocpit
{
    public class BaseViewState : CockpitState
    {
        /// <summary>
        /// Shared by all instances and built by the first constructor; they map drag offsets to the
        /// angles passed to Quaternion.Euler.
        /// </summary>
        private static AnimationCurve lookOffsetX;
        private static AnimationCurve lookOffsetY;

        private CockpitCameraParams cameraParams;
        private Transform cocpitTransform;
        private Element root;
        /// <summary>
        /// One over the screen height, fixed at construction. It turns a drag into a fraction of
        /// the screen height, so a drag of half the screen gives 0.5.
        /// </summary>
        private float screenHeightInv;
        /// <summary>
        /// idle accepts a new drag, handle follows the active touch, and returning eases the offset
        /// back to zero.
        /// </summary>
        private enum DragState
        {
            idle,  
            handle,
            returning
        }
        private DragState dragState = DragState.idle;
        private Vector2 lookDragOffset;
        private Vector2 lookDragFrom;
        private float returningProgress;

        public BaseViewState(DB.Race.Race race, CarPhysic carPhysic, CarCockpit controller) : base(race, carPhysic, controller)
        {
            this.cameraParams = controller.cameraParams;
            this.cocpitTransform = this.carPhysic.car.partsHolderTransform;

            if (lookOffsetX == null)
            {
                lookOffsetX = Common.CurveDeserealize("-0.3030271:-30.11594:0:0;0:0:117.4771:74.19039;0.3001145:10.05684:0.4537212:0.4537212");
                lookOffsetY = Common.CurveDeserealize("-0.3018304:-9.880209:0:0;0:0:74.69632:74.69632;0.3001145:10.05684:0:0");
            }

            screenHeightInv = 1f / race.environment.gui.screenHeight;
        }

        public void BindEvents()
        {
            root = race.environment.gui.rootNode;
            root.OnFingerDrag(RootFingerDrag);
        }

        public void UnbindEvents()
        {
            root.OnFingerDrag_Remove(RootFingerDrag);
        }

        /// <summary>
        /// Ignores drags while another is being handled or returning, and starts one only when the
        /// touched element carries the allow_swipe attribute.
        /// </summary>
        private void RootFingerDrag(Element sender, Event evnt)
        {
            if (dragState != DragState.idle)
            {
                return;
            }

            if (evnt.sourceElement.CheckAttribute("allow_swipe"))
            {
                FingerTouchState touchState = evnt.touchState;

                dragState = DragState.handle;

                // The handlers are attached to this touch's state, so the offset follows that
                // finger until it ends.
                touchState.onUpdate += delegate(FingerTouchState t) {
                    lookDragOffset = t.dragOffset * screenHeightInv;
                };
                // On release the current offset is saved as the start of the return animation.
                touchState.onEnded += delegate(FingerTouchState t) {
                    this.dragState = DragState.returning;
                    this.lookDragFrom = lookDragOffset;
                    this.returningProgress = 0;
                };
            }
        }

        public override void Update(float dT)
        {
            base.Update(dT);

            if (dragState == DragState.returning)
            {
                // The return takes a third of a second at 3 per second of dT, eased by
                // smoothInertial; reaching 1 frees the state for the next drag.
                returningProgress += dT * 3;
                if (returningProgress >= 1)
                {
                    returningProgress = 1;
                    this.dragState = DragState.idle;
                }
                lookDragOffset = Vector2.Lerp(lookDragFrom, Vector2.zero, CurvesPrefab.smoothInertial.Evaluate(returningProgress));
            }

            Vector3 poition = cameraParams.position;
            float velocity = controller.currentVelocity;
            // Acceleration is scaled before it indexes the camera parameter curves.
            float accel = controller.currentAcceleration * 0.102f;

            // The curve named xOffsetByAccel moves the local point along z and yOffsetByAccel
            // along y, both before conversion to world space.
            poition.z += cameraParams.xOffsetByAccel.Evaluate(accel);
            poition.y += cameraParams.yOffsetByAccel.Evaluate(accel);

            // The local cockpit point is converted through the car's parts holder transform, so
            // the camera moves and turns with the car body.
            this.potition = cocpitTransform.TransformPoint(poition);
            // The look direction (0, pitch curve value, 1) is rotated by the drag angles: vertical
            // drag goes through lookOffsetY to rotation about x, horizontal drag through
            // lookOffsetX to rotation about y. This vector is built in world axes.
            this.target = this.potition + Quaternion.Euler(lookOffsetY.Evaluate(lookDragOffset.y), lookOffsetX.Evaluate(lookDragOffset.x), 0) * new Vector3(0, cameraParams.pitchByAccel.Evaluate(accel), 1);

            // Roll follows the sideways tilt of the car's up vector, so an x component of 0.1
            // gives 3 degrees.
            this.roll = carPhysic.up.x * 30;
            // The base field of view is fixed; only NitroEffect adds to it.
            this.fow = 60;
        }        
    }

    /// <summary>
    /// The same shake as the chase camera's vibration, with smaller amplitude curves and a skid
    /// jitter factor of 0.005.
    /// </summary>
    public class Vibration : CockpitState
    {
        private bool skid;
        private float time;

        static AnimationCurve magnetudeByVelocity = Common.CurveDeserealize(
            "5:0:0.0001377129:0.0001377129;50:0.002:4.874839E-06:4.874839E-06"
            );

        static AnimationCurve vibrationByVelocity = Common.CurveDeserealize(
            "5:0:0.0001405928:0.0001405928;50:0.002:6.695491E-06:6.695491E-06"
            );

        static AnimationCurve timingByVelocity = Common.CurveDeserealize(
            "5:0.3:0.001436888:0.001436888;79.5:0.6:0.000204093:0.000204093"
            );

        public Vibration(DB.Race.Race race, CarPhysic carPhysic, CarCockpit controller) : base(race, carPhysic, controller)
        {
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

            time += dT * timingByVelocity.Evaluate(velocity);

            Quaternion rotation = controller.camera._rotation;

            Vector3 right = (rotation * Vector3.right);
            Vector3 up = (rotation * Vector3.up);

            // cos(5t) on the right axis and sin(4t) on the up axis trace a looping path; position
            // and target get the same offset, so the look direction is kept.
            float sin1 = Mathf.Sin(5 * time + Mathf.PI/2);
            float sin2 = Mathf.Sin(4 * time);

            Vector3 sinPart = (sin1 * right + sin2 * up) * magnetudeByVelocity.Evaluate(velocity);

            Vector3 randomPart = UnityEngine.Random.insideUnitSphere * vibrationByVelocity.Evaluate(velocity);


            sinPart += randomPart;

            if (skid)
            {
                // Skid jitter scales with the environment time scale and keeps only 30% of its x
                // part.
                Vector3 skidPart = UnityEngine.Random.insideUnitSphere * 0.005f * race.environment.timeScale;
                skidPart.x *= 0.3f;
                sinPart += skidPart;
            }

            this.potition = sinPart;
            this.target = sinPart;
        }
    }

    /// <summary>
    /// Widens the field of view by up to 4 and fades a full-screen glow while nitro is on. Progress
    /// runs 0..1 at 4 per second of Time.deltaTime, taking 0.25 s either way.
    /// </summary>
    public class NitroEffect : CockpitState
    {
        private TexturedRect nitroGlow;

        private bool nitroEnabled;
        private float nitroProgress;

        public NitroEffect(DB.Race.Race race, CarPhysic carPhysic, CarCockpit controller) : base(race, carPhysic, controller)
        {
            carPhysic.engine.onNitroStatusChange += NitroStateChanged;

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
            // Show and Hide are called only when visibility must change.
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
}
