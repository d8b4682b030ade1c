/*
 * Keyframe moving an element's center value to a set number. Init reads the current Unit, and
 * Update interpolates from it while reusing its unit type.
 */
namespace LanteTra.UI.Animations
{
    public class Center : KeyFrame
    {
        float startValue;
        float endValue;
        SUnit unityType;

        public Center(float dest)
        {
            endValue = dest;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
            Unit value = this.target.center;
            startValue = value.value;
            unityType = value.type;
        }

        public override void Update(float progress)
        {
            // The destination is taken in the start unit, so going from 0 to 40 at progress 0.25
            // gives 10.
            target.center = new Unit((endValue - startValue) * progress + startValue, unityType);
        }
    }
}
