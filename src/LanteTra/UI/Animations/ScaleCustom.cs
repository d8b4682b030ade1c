/*
 * Keyframe that sets an element's scale directly from AnimationCurve values at the current
 * progress. It uses either one curve per axis or one curve shared by both axes. Init captures no
 * start value, so the curves alone define the scale.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class ScaleCustom : KeyFrame
    {
        AnimationCurve curveX;
        AnimationCurve curveY;
        /// <summary>
        /// This is true for the two-curve constructor. When false, curveX drives both axes and
        /// curveY is not used.
        /// </summary>
        bool saparate;

        public ScaleCustom(AnimationCurve curveX, AnimationCurve curveY)
        {
            this.curveX = curveX;
            this.curveY = curveY;
            saparate = true;
        }

        public ScaleCustom(AnimationCurve curveAmbi)
        {
            curveX = curveAmbi;
            saparate = false;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
        }

        public override void Update(float progress)
        {
            if (saparate)
            {
                // In per-axis mode, a null curve leaves that axis at scale 1.
                float x = curveX != null ? curveX.Evaluate(progress) : 1;
                float y = curveY != null ? curveY.Evaluate(progress) : 1;
                target.scale = new Vector2(x, y);
            }
            else
            {
                float amb = curveX.Evaluate(progress);
                target.scale = new Vector2(amb, amb);
            }
        }
    }
}
