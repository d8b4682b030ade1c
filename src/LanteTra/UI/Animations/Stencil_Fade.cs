/*
 * Keyframe interpolating the two stencil fade bounds passed to SetStencilFade, between start and
 * end pairs fixed at construction.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class Stencil_Fade : KeyFrame
    {
        Vector2 startValue;
        Vector2 endValue;

        public Stencil_Fade(float srcLow, float destLow, float srcHigh, float destHigh)
        {
            startValue = new Vector2(srcLow, srcHigh);
            endValue = new Vector2(destLow, destHigh);
        }

        internal override void Init(Element target)
        {
            base.Init(target);
        }

        public override void Update(float progress)
        {
            // x carries the low bound and y the high one, so low 0 to 1 and high 1 to 1 at
            // progress 0.5 give (0.5, 1).
            Vector2 result = Vector2.Lerp(startValue, endValue, progress);
            target.SetStencilFade(result.x, result.y);
        }
    }
}
