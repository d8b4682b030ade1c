/*
 * Shows one centred on-screen label with the localized heating progress text, and keeps at most
 * one such label alive through the static current. The constructor removes any live previous
 * instance, builds the styled label, registers itself as current, then starts the fade-in. Remove
 * clears current only when this instance is still current. RemoveCorrent lets callers dismiss
 * whatever notification is showing without holding a reference to it.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race.Heating
{
    public class ProgressNotification : Rect
    {
        /// <summary>
        /// The single notification on screen, or null; replaced by each new instance and cleared
        /// when that instance is removed.
        /// </summary>
        static ProgressNotification current;

        Label label;

        public ProgressNotification(int heatingProgress)
        {
            // The removed check means Remove is called only on an element that is still attached.
            if (current != null && !current.removed)
                current.Remove();
            Style("center:0px;top:0.17sh;z-index:10;").AppendToRoot();
            label = new Label(new ScreenHeight(0.065f), TextAlign.center, TextVAlign.top)
            .SetText(Localization.GetFormatetString("race.heating.heatProgress", heatingProgress), false)
            .SDF_SetThreshold(0.1f, 0.4f)
            .SetColorFilling(
                new Color(1, 0.933f, 0.38f),
                new Color(1, 0.956f, 0.905f),
                FontColorFilling.verticalGradient
            )
            .SDF_Effect_DropShadow(bonusShadow, 0.4f, 0.1f, bonusShadowOffset)
            .Style("width:0.90sh;height:0.0658sh;center:0px;middle:0px;color:#fff0;")
            .AppendTo(this)
            .SetOuter(root) as Label;
            // Registered only after the label is built, so RemoveCorrent never sees a half-built
            // notification.
            current = this;

            Apeear();
        }

        Color bonusShadow = new Color(0.047f, 0.090f + 0.008f, 0.1409f + 0.0191f);
        Vector2 bonusShadowOffset = new Vector2(-4f, 4f);

        public const float animationDelay = 1f;
        void Apeear()
        {
            Color back = bonusShadow;
            // The animation starts from the shadow colour with zero alpha, so the shadow fades in
            // over 0.3 s while the text colour goes from the transparent #fff0 set in the style to
            // white.
            back.a = 0f;

            label.Animate(0.3f,
                new Animations.Label.Shadow(back, 0.4f, 0.1f, bonusShadowOffset, bonusShadow, 0.4f, 0.1f, bonusShadowOffset),
                new Animations.Color(Color.white));
        }

        public override void Remove()
        {
            // Clears current only when it points here, so removing an older, already replaced
            // notification leaves a newer one tracked.
            if (current == this)
                current = null;
            base.Remove();
        }

        public static void RemoveCorrent()
        {
            if(current != null && !current.removed)
            {
                current.Remove();
                current = null;
            }
        }
    }
}
