/*
 * Keyframe fading an element's color to a target color. The start is either the color the element
 * has when Init runs or a start color passed to the constructor.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class Color : KeyFrame
    {
        UnityEngine.Color startValue;
        UnityEngine.Color endValue;
        /// <summary>
        /// This stays false only with the two-color constructor, so Init keeps the given start
        /// instead of reading it from the element.
        /// </summary>
        bool needInit;

        public Color(UnityEngine.Color dest)
        {
            endValue = dest;
            needInit = true;
        }

        public Color(float r, float g, float b, float a)
        {
            endValue = new UnityEngine.Color(r, g, b, a);
            needInit = true;
        }

        public Color(UnityEngine.Color src, UnityEngine.Color dest)
        {
            startValue = src;
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            if (needInit)
            {
                startValue = this.target.color;
            }
        }

        public override void Update(float progress)
        {
            // Unity's Color.Lerp clamps progress to 0..1, so progress outside that range holds the
            // start or end color.
            target.color = UnityEngine.Color.Lerp(startValue, endValue, progress);
        }
    }
}
