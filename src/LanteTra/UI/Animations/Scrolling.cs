/*
 * Keyframe scrolling an element from its scroll position at Init to a target offset.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class Scrolling : KeyFrame
    {
        Vector2 startValue;
        Vector2 endValue;

        public Scrolling(Vector2 dest)
        {
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            startValue = new Vector2(target.scrollX, target.scrollY);
        }

        public override void Update(float progress)
        {
            // Both axes share one clamped Lerp, so going from (0,0) toward (0,200) at 0.25 gives
            // scrollY 50.
            Vector2 result = Vector2.Lerp(startValue, endValue, progress);
            target.scrollX = result.x;
            target.scrollY = result.y;
        }
    }
}
