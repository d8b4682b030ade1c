/*
 * Keyframe whose Update does nothing, so the target is left unchanged for whatever progress it
 * receives.
 */
namespace LanteTra.UI.Animations
{
    public class Delay : KeyFrame
    {
        public Delay()
        {
        }

        internal override void Init(Element target)
        {
            base.Init(target);
        }

        public override void Update(float progress)
        {
        }
    }
}
