/*
 * Keyframe resizing an element's width to a set number, starting from the width and unit read in
 * Init.
 */
namespace LanteTra.UI.Animations
{
    public class Width : KeyFrame
    {
        float startValue;
        float endValue;
        SUnit unityType;

        public Width(float dest)
        {
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            Unit value = this.target.width;
            startValue = value.value;
            unityType = value.type;
        }

        public override void Update(float progress)
        {
            // The destination reuses the start unit, so going from 100 toward 200 at 0.5 gives
            // 150.
            target.width = new Unit((endValue - startValue) * progress + startValue, unityType);
        }
    }
}
