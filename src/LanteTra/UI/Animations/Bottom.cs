/*
 * Keyframe moving an element's bottom offset to a set number. Init captures the current value and
 * its unit, and Update interpolates linearly in that unit.
 */
namespace LanteTra.UI.Animations
{
    public class Bottom : KeyFrame
    {
        float startValue;
        float endValue;
        SUnit unityType;

        public Bottom(float dest)
        {
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            Unit value = this.target.bottom;
            startValue = value.value;
            unityType = value.type;
        }

        public override void Update(float progress)
        {
            // The destination float is read in the start unit, so going from 10 toward 30 at
            // progress 0.5 writes 20.
            target.bottom = new Unit((endValue - startValue) * progress + startValue, unityType);
        }
    }
}
