/*
 * Animates a label's signed-distance-field glow. Init binds the target as a Label, and each Update
 * passes the label a colour, width and smoothing interpolated from start to end values.
 */
using UnityEngine;

namespace LanteTra.UI.Animations.Label
{
    using Color = UnityEngine.Color;
    public class Overglow : KeyFrame
    {
        private Color colorS;
        private Color colorE;
        private float widthS,widthE,smoothS,smoothE;
        private LanteTra.UI.Label targetLabel;

        public Overglow(Color colorS, float widthS, float smoothS, Color colorE, float widthE, float smoothE)
        {
            this.colorS = colorS;
            this.widthS = widthS;
            this.smoothS = smoothS;
            this.colorE = colorE;
            this.widthE = widthE;
            this.smoothE = smoothE;
        }

        internal override void Init(Element target)
        {
            // Init must run before Update, because Update calls through this reference. A target
            // that is not a Label throws before base.Init is reached.
            targetLabel = target as LanteTra.UI.Label;
            if (targetLabel == null)
                throw new System.Exception("Need Label as target Overglow");

            base.Init(target);
        }


        public override void Update(float progress)
        {
            // Color.Lerp clamps progress to 0..1, but width and smoothing use an unclamped linear
            // formula. For example, widths 2 to 4 give 3 at progress 0.5.
            targetLabel.SDF_Effect_Overglow(Color.Lerp(colorS, colorE, progress),
                                            widthS + (widthE - widthS) * progress,
                                            smoothS + (smoothE - smoothS) * progress);
        }
    }
}
