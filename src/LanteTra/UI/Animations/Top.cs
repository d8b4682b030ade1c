/*
 * Keyframe moving an element's top offset to a set number, starting from the value and unit read
 * in Init.
 */
namespace LanteTra.UI.Animations
{
    public class Top : KeyFrame
    {
        float startValue;
        float endValue;
        SUnit unityType;

        public Top(float dest)
        {
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            Unit value = this.target.top;
            startValue = value.value;
            unityType = value.type;
        }

        public override void Update(float progress)
        {
            // Interpolation is linear in the start unit, so going from 0 toward 50 at progress 0.2
            // gives 10.
            target.top = new Unit((endValue - startValue) * progress + startValue, unityType);
        }
    }
}
