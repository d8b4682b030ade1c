/*
 * Keyframe scaling an element toward a target Vector2, starting from its current scale or from a
 * start vector passed to the constructor.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class Scale : KeyFrame
    {
        Vector2 startValue;
        Vector2 endValue;
        /// <summary>
        /// Only the two-vector constructor sets this; otherwise Init reads _scale as the start.
        /// </summary>
        bool startInited;

        public Scale(Vector2 dest)
        {
            endValue = dest;
        }

        public Scale(Vector2 src, Vector2 dest)
        {
            startValue = src;
            endValue = dest;
            startInited = true;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            if (!startInited)
            {
                startValue = target._scale;
            }
        }

        public override void Update(float progress)
        {
            // Vector2.Lerp clamps progress, so going from (1,1) toward (2,1) at 0.5 gives (1.5,1).
            target.scale = Vector2.Lerp(startValue, endValue, progress);
        }
    }
}
