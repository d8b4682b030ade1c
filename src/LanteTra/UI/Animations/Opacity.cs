/*
 * Keyframe fading only the alpha of an element's color, from the alpha read at Init to a set
 * value.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class Opacity : KeyFrame
    {
        float startValue;
        float endValue;
        bool needInit;

        public Opacity(float dest)
        {
            endValue = dest;
            needInit = true;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            if (needInit)
            {
                startValue = this.target.color.a;
            }
        }

        public override void Update(float progress)
        {
            // The color is read again on every update and only its alpha is replaced, so RGB
            // changes made elsewhere during the fade are kept.
            UnityEngine.Color col = target.color;
            col.a = Mathf.Lerp(startValue, endValue, progress);
            target.color = col;
        }
    }
}
