/*
 * Keyframe animating an element's pixelSizeCorrect rectangle toward a destination rectangle. A
 * single float builds a destination with the same pixel margin on all four sides.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class PixrlCorrection : KeyFrame
    {
        StyleRect startValue;
        StyleRect endValue;

        public PixrlCorrection(StyleRect dest)
        {
            endValue = dest;
        }

        public PixrlCorrection(float margin)
        {
            endValue = new StyleRect(margin, margin, margin, margin, SUnit.pixel);
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            // Init turns endValue into a per-side delta from the current rectangle, so each
            // instance must be initialized only once. For example, start left 2 and destination 7
            // leave a delta of 5.
            startValue = this.target.pixelSizeCorrect;
            endValue.left -= startValue.left;
            endValue.right -= startValue.right;
            endValue.top -= startValue.top;
            endValue.bottom -= startValue.bottom;
        }

        public override void Update(float progress)
        {
            // Each side is computed as start plus delta times progress, so left at 0.5 is 4.5. The
            // unit always comes from the start rectangle.
            target.pixelSizeCorrect = new StyleRect(startValue.left + endValue.left * progress,
                startValue.top + endValue.top * progress, startValue.right + endValue.right * progress,
                startValue.bottom + endValue.bottom * progress, startValue.unitType);
        }
    }
}
