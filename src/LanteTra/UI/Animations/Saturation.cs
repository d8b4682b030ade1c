/*
 * Keyframe changing an element's saturation to a target value. The start is either the value read
 * at Init or a start value passed to the constructor.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class Saturation : KeyFrame
    {
        float startValue;
        float endValue;
        /// <summary>
        /// This stays false with the two-value constructor, so Init does not overwrite the given
        /// start.
        /// </summary>
        bool needInit;

        public Saturation(float dest)
        {
            endValue = dest;
            needInit = true;
        }

        public Saturation(float src, float dest)
        {
            startValue = src;
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            if (needInit)
            {
                startValue = this.target.saturation;
            }
        }

        public override void Update(float progress)
        {
            // Mathf.Lerp clamps progress to 0..1, so going from 0.2 toward 1 at progress 0.5 gives
            // 0.6.
            float satur = Mathf.Lerp(startValue, endValue, progress);
            target.saturation = satur;
        }
    }
}
