/*
 * Sets up a polish car paint on the cached polish shader, writing its base color into _baseColor
 * on each Prepare before the base class finishes.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Polish : Paint
    {
        public Paint_Polish(Color baseColor)
        {
            _type = MaterialShader.polish;
            this.baseColor = baseColor;
        }

        public override void Prepare()
        {
            // A new Material is made only when none exists; otherwise the same one gets the polish
            // shader again.
            if (material == null)
            {
                _material = new Material(shaderCach[(int)MaterialShader.polish]);
            }
            else
            {
                _material.shader = shaderCach[(int)MaterialShader.polish];
            }
            material.SetColor("_baseColor", baseColor);

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Polish clone = new Paint_Polish(baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            // Target must be a Paint_Polish or the cast yields null and the write throws.
            Paint_Polish clone = target as Paint_Polish;
            clone.baseColor = baseColor;

            base.CloneParamsTo(target);
        }
        #endregion
    }
}
