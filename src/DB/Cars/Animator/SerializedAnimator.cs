/*
 * Plays a recorded car animation. A position curve drives the car's horizontal position and
 * heading, while the other curves set drift yaw, steering, engine ratio, roll and pitch torque,
 * and wheel skid each frame. ParseJSON builds the animator and calls Prepare, which routes the
 * position curve's events into CurveEvents; CurveEvents then reposts them on eventProcessing.
 * Update advances time and checks events, while Sample writes the sampled values into the car
 * physics and keeps the last position to derive wheel spin.
 */
using System;
using UnityEngine;
using System.Text;
using LanteTra.Common;
using System.Collections.Generic;
using DB.Physic.Car;

using LanteTra.Tools.Unity;

using Random = UnityEngine.Random;

namespace DB.Cars.Animator
{
    public class SerializedAnimator : DB.Cars.Animator.Animator
    {

        public PositionCurve position;
        public AnimationCurve driftCurve;
        public AnimationCurve steerCurve;
        public AnimationCurve ratiosCurve;
        public AnimationCurve rollCurve;
        public AnimationCurve pitchCurve;

        public AnimationCurve skidF, skidR;

        public Vector3 positionOffset;

        /// <summary>
        /// Position from the previous Sample, without animationOffset, used to derive wheel spin.
        /// </summary>
        Vector3 pastPosition;

        public event Action<SerializedAnimator, string> eventProcessing;

        /// <summary>
        /// ParseJSON already calls this; each further call adds another subscription.
        /// </summary>
        public SerializedAnimator Prepare()
        {
            position.eventProcessing += CurveEvents;
            return this;
        }

        /// <summary>
        /// The completion event pauses playback and the gear-change event fakes a gear shift; every
        /// event, known or not, is then forwarded to eventProcessing.
        /// </summary>
        void CurveEvents(string evnt)
        {
            switch (evnt)
            {
                case "__complite__":
                    Pause();
                    break;
                case "__gear_change__":
                    car.physic.gearBox.FakeChange();
                    break;
                default:
                    break;
            }
            if(eventProcessing != null) eventProcessing(this, evnt);
        }

        public override void SetPlaybackTime(float time)
        {
            // The position curve's time is set before the base call so that both share one
            // playback time.
            position.playbackTime = time;
            base.SetPlaybackTime(time);
        }

        public override void Sample(float dT = 1)
        {
            // dT is clamped to at least 0.01, so the dT in the wheel spin division below is never
            // zero.
            if (dT <= 0.01f) dT = 0.01f;

            PositionValue value = position.Sample(dT);

            var p = carPhisic;

            Vector3 currentPosition = p.position;

            // Only x and z come from the curve; the car keeps its current height, and
            // animationOffset is added when the position is written.
            currentPosition.x = value.position.x;
            
            currentPosition.z = value.position.z;
            p.position = currentPosition + animationOffset;

            Quaternion baseRotation = p.rotation;
            Vector3 rotationAngles = baseRotation.eulerAngles;

            var newRot = Quaternion.LookRotation(value.direction, Vector3.up);

            // Drift adds a yaw in degrees from the curve at the current progress: a value of 15
            // turns the heading 15 degrees about the up axis.
            if (driftCurve != null)
                newRot = Quaternion.Euler(0, driftCurve.Evaluate(position.lastFramesProgress), 0) * newRot;

            // Only the yaw is taken from the new rotation; the car's existing pitch and roll
            // angles are kept.
            rotationAngles.y = newRot.eulerAngles.y;
            p.rotation = Quaternion.Euler(rotationAngles);
            p.rotationInv = Quaternion.Inverse(p.rotation);

            // The curve value is in degrees and is negated: 30 sets steerAngle to about -0.524
            // radians.
            if (steerCurve != null) p.control.steerAngle = -steerCurve.Evaluate(position.lastFramesProgress) * Mathf.Deg2Rad;

            // The curve value blends from 60 to the engine's maxRatios: 0.5 with maxRatios 7000
            // gives 3530.
            if (ratiosCurve != null && p.engine != null) p.engine.currentRatio = Mathf.Lerp(60f, p.engine.maxRatios, ratiosCurve.Evaluate(position.lastFramesProgress));

            if (phisicModif != null)
            {
                // Roll drives the z torque and pitch drives the x torque, each scaled by the
                // matching animationTorques component.
                if (rollCurve != null) phisicModif.loaclTorque.z = rollCurve.Evaluate(position.lastFramesProgress) * animationTorques.x;
                if (pitchCurve != null) phisicModif.loaclTorque.x = pitchCurve.Evaluate(position.lastFramesProgress) * animationTorques.y;
            }


            // skidR sets entries 0 and 1 and skidF sets entries 2 and 3, so suspensionPhysic needs
            // at least four entries.
            if (skidR != null && p.suspensionPhysic!=null)
            {
                float t = skidR.Evaluate(position.lastFramesProgress);
                p.suspensionPhysic[0].skidValue = t;
                p.suspensionPhysic[1].skidValue = t;
            }

            if (skidF != null && p.suspensionPhysic != null)
            {
                float t = skidF.Evaluate(position.lastFramesProgress);
                p.suspensionPhysic[2].skidValue = t;
                p.suspensionPhysic[3].skidValue = t;
            }

            Suspension[] wheels = p.suspensionPhysic;

            Vector3 difference = currentPosition - pastPosition;


            if (wheels != null)
                for (int i = 0; i < wheels.Length; i++)
                {
                    Suspension wheel = wheels[i];
                    // Wheel spin is forward displacement divided by radius times dT: 0.5 units
                    // forward with radius 0.25 and dT 0.02 gives 100.
                    wheel.angularVelocity = Vector3.Dot(wheel.forwardDirection, difference) / (wheel.currentWhlRadius * dT);
                }
            pastPosition = currentPosition;
        }

        public static SerializedAnimator ParseJSON(Dictionary<string, object> root)
        {
            var animator = new SerializedAnimator();
            Dictionary<string, object> positionDict = root.GetJSON("position", -1);

            // A missing position object makes the whole file invalid, while every other curve is
            // optional.
            if (positionDict == null) throw new Exception("Animation file invalid");

            animator.position = PositionCurve.ParseJSON(positionDict);

            var drift = root.GetString("drift");
            // Each missing curve becomes a flat zero curve, so a parsed animator holds no null
            // curves and the null checks in Sample pass.
            if(drift == null) animator.driftCurve = AnimationCurve.Linear(0, 0, 1, 0);
            else  animator.driftCurve = Common.CurveDeserealize(drift);

            var steer = root.GetString("steer");
            if(steer == null) animator.steerCurve = AnimationCurve.Linear(0, 0, 1, 0);
            else animator.steerCurve = Common.CurveDeserealize(steer);

            var ratios = root.GetString("ratios");
            if(ratios == null) animator.ratiosCurve = AnimationCurve.Linear(0, 0, 1, 0);
            else animator.ratiosCurve = Common.CurveDeserealize(ratios);

            var roll = root.GetString("roll");
            if(roll == null) animator.rollCurve = AnimationCurve.Linear(0, 0, 1, 0);
            else animator.rollCurve = Common.CurveDeserealize(roll);

            var pitch = root.GetString("pitch");
            if (pitch == null) animator.pitchCurve = AnimationCurve.Linear(0, 0, 1, 0);
            else animator.pitchCurve = Common.CurveDeserealize(pitch);

            var skidR = root.GetString("skidR");
            if (skidR == null) animator.skidR = AnimationCurve.Linear(0, 0, 1, 0);
            else animator.skidR = Common.CurveDeserealize(skidR);

            var skidF = root.GetString("skidF");
            if (skidF == null) animator.skidF = AnimationCurve.Linear(0, 0, 1, 0);
            else animator.skidF = Common.CurveDeserealize(skidF);


            animator.Prepare();

            return animator;
        }

        /// <summary>
        /// Writes position first, then each curve as a quoted serialized string under the keys
        /// ParseJSON reads.
        /// </summary>
        public void ToJSON (StringBuilder stream)
        {
            stream.Append("{");
            stream.Append("\"position\":");  
            position.ToJSON(stream);
            stream.Append(",\"roll\":\"").Append(Common.CurveSerilize(rollCurve)).Append('"');
            stream.Append(",\"pitch\":\"").Append(Common.CurveSerilize(pitchCurve)).Append('"');
            stream.Append(",\"steer\":\"").Append(Common.CurveSerilize(steerCurve)).Append('"');
            stream.Append(",\"ratios\":\"").Append(Common.CurveSerilize(ratiosCurve)).Append('"');
            stream.Append(",\"drift\":\"").Append(Common.CurveSerilize(driftCurve)).Append('"');
            stream.Append(",\"skidF\":\"").Append(Common.CurveSerilize(skidF)).Append('"');
            stream.Append(",\"skidR\":\"").Append(Common.CurveSerilize(skidR)).Append('"');
            stream.Append("}");
        }

        /// <summary>
        /// Static handler for eventProcessing that detaches the animator from its car when the
        /// completion event arrives.
        /// </summary>
        public static void RemoveAfterComplite(SerializedAnimator animation, string evnt)
        {
            if (evnt == "__complite__") animation.car.animator = null;
        }

        public override void Update(float dT)
        {
            if (!_isPlaying) return;
            progress += dT;

            position.Update(dT);
            base.Update(dT);
            // Events are checked after both updates, so handlers see the already advanced state.
            position.CheckEvents();
        }
    }
}
