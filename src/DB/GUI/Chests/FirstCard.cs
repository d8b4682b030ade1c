/*
 * Shows a face-down card that zooms in with a perspective effect for 0.75 seconds and then removes
 * itself. Its callback runs before the next update, and ChestOpening uses that callback to bring
 * in the real cards.
 */
using System;
using LanteTra;
using LanteTra.Math;
using LanteTra.UI;
using UnityEngine;
using SUnit = LanteTra.UI.SUnit;
using CA = LanteTra.UI.Animations;

namespace DB.GUI.Chests
{
    public class FirstCard : TexturedRect
    {
        AnimationCurve zoomCurve;
        AnimationCurve alphaCurve;

        Action onComplited;

        /// <summary>
        /// The callback must not be null, because it is invoked without a check when the animation
        /// ends.
        /// </summary>
        public FirstCard(Action onComplited)
        {
            Atlas atlas = Atlas.Get("cards");

            zoomCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:2:-0.1695761:-0.1695761;0.75:1:-1.723414:1.537986;0.9:1.15:-0.07044666:-0.07044666;1:1:-1.235613:-1.235613");

            alphaCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0.9183686:0.9183686;0.68:1:0.1206501:0.1206501");

            SetSprite(atlas["cards.shirt"].FlopU(), SpriteSetMode.textureOnly);
            Style("width:0.2473sh;height:0.3302sh;color:#ffff;");

            PrepareToPerspective();
            this.onComplited = onComplited;
        }

        /// <summary>
        /// Seconds elapsed since the card's first Update.
        /// </summary>
        float fadeProgress = 0;

        public override void Update()
        {
            base.Update();

            fadeProgress += Time.deltaTime;
            // Progress is normalized so that 0.75 seconds map to 1; the zoom curve is sampled on
            // that range.
            float progress = fadeProgress / 0.75f;

            if (progress >= 1)
            {
                // The callback and Remove are deferred until before the next update rather than
                // run during this element's own Update.
                LanteTra.Application.ExecuteBeforeUpdate(() =>
                {
                    onComplited();
                    Remove();
                });
            }
            else
            {
                // Rotation is centred on the middle of the element's rectangle, so the zoom grows
                // from the card's centre.
                Vector2 perspectiveCenter = v2Position + v2Size * 0.5f;
                SetPerspectiveRotation(new PerspectiveParams(perspectiveCenter, Vector2.zero, 0, zoomCurve.Evaluate(progress)));
            }
        }
    }
}
