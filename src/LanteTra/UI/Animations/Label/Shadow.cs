/*
 * Animates a label's signed-distance-field drop shadow. Each Update, after Init has bound the
 * target as a Label, interpolates colour, width, smoothing and offset from start to end values.
 */
using UnityEngine;

namespace LanteTra.UI.Animations.Label
{
    using Color = UnityEngine.Color;
    public class Shadow : KeyFrame
    {
        private Color colorS;
        private Color colorE;
        private float widthS, widthE, smoothS, smoothE;
        private LanteTra.UI.Label targetLabel;

        /// <summary>
        /// offsetD holds the end offset minus the start offset, worked out once in the constructor.
        /// </summary>
        private Vector2 offsetS, offsetD;

        public Shadow(Color colorS, float widthS, float smoothS, Vector2 offsetS
                      , Color colorE, float widthE, float smoothE, Vector2 offsetE)
        {
            this.colorS = colorS;
            this.widthS = widthS;
            this.smoothS = smoothS;
            this.colorE = colorE;
            this.widthE = widthE;
            this.smoothE = smoothE;

            this.offsetS = offsetS;
            // For example, offsetS (2,2) and offsetE (4,-2) give offsetD (2,-4), so progress 0.5
            // yields the offset (3,0).
            this.offsetD = offsetE - offsetS;
        }

        internal override void Init(Element target)
        {
            targetLabel = target as LanteTra.UI.Label;
            // A non-Label target throws here. Update relies on targetLabel being set, so Init has
            // to come first.
            if (targetLabel == null)
                throw new System.Exception("Need Label as target Shadow");

            base.Init(target);
        }

        public override void Update(float progress)
        {
            targetLabel.SDF_Effect_DropShadow(Color.Lerp(colorS, colorE, progress),
                                              widthS + (widthE - widthS) * progress,
                                              smoothS + (smoothE - smoothS) * progress,
                                              offsetS + offsetD * progress);
        }
    }
}
