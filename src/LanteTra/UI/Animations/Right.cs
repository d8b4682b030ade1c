/*
 * Keyframe moving an element's right offset to a set number, starting from the value and unit read
 * in Init.
 */
namespace LanteTra.UI.Animations
{
    public class Right : KeyFrame
    {
        float startValue;
        float endValue;
        SUnit unityType;

        public Right(float dest)
        {
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            Unit value = this.target.right;
            startValue = value.value;
            unityType = value.type;
        }

        public override void Update(float progress)
        {
            // Interpolation is linear in the start unit, so going from 100 toward 60 at progress
            // 0.5 gives 80.
            target.right = new Unit((endValue - startValue) * progress + startValue, unityType);
        }
    }
}
