/*
 * Keyframe moving a middle-aligned element's vertical position to a set number, keeping the unit
 * read in Init.
 */
using System;

namespace LanteTra.UI.Animations
{
    public class Middle : KeyFrame
    {
        float startValue;
        float endValue;
        SUnit unityType;

        public Middle(float dest)
        {
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            // Init throws for any vertical alignment other than middle, so this keyframe cannot
            // start on such an element.
            if (this.target.GetAlignV() != ElementAlignV.middle)
            {
                throw new Exception("Animation init exception");
            }

            // The start value is read from verticalRaw, while Update writes the result through
            // middle.
            Unit value = this.target.verticalRaw;
            startValue = value.value;
            unityType = value.type;
        }

        public override void Update(float progress)
        {
            target.middle = new Unit((endValue - startValue) * progress + startValue, unityType);
        }
    }
}
