/*
 * Keyframe moving an element's left offset to a set number, starting from the value and unit read
 * in Init.
 */
namespace LanteTra.UI.Animations
{
    public class Left : KeyFrame
    {
        float startValue;
        float endValue;
        SUnit unityType;

        public Left(float dest)
        {
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            Unit value = this.target.left;
            startValue = value.value;
            unityType = value.type;
        }

        public override void Update(float progress)
        {
            // Interpolation is linear in the start unit, so start 5 and end 25 at progress 0.5
            // give 15.
            target.left = new Unit((endValue - startValue) * progress + startValue, unityType);
        }
    }
}
