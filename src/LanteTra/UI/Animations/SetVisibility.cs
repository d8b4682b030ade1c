/*
 * Keyframe that shows or hides its target once progress reaches 1.
 */
using UnityEngine;

namespace LanteTra.UI.Animations
{
    public class SetVisibility : KeyFrame
    {
        bool visibility;

        public SetVisibility(bool visibility)
        {
            this.visibility = visibility;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
        }

        public override void Update(float progress)
        {
            // Below progress 1 nothing happens, and every call at 1 or more repeats the Show or
            // Hide.
            if (progress >= 1)
            {
                if (visibility)
                {
                    target.Show();
                }
                else
                {
                    target.Hide();
                }
            }
        }
    }
}
