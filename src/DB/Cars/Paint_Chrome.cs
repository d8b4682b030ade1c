/*
 * Sets up a chrome car paint whose only per-paint input is its base color, written into the cached
 * chrome shader's _baseColor property on each Prepare before the base class finishes.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Chrome : Paint
    {
        public Paint_Chrome(Color baseColor)
        {
            _type = MaterialShader.chrome;
            this.baseColor = baseColor;
        }

        public override void Prepare()
        {
            // Allocates a Material only the first time; repeated Prepare calls reuse it and just
            // reset the shader.
            if (material == null)
            {
                _material = new Material(shaderCach[(int)MaterialShader.chrome]);
            }
            else
            {
                _material.shader = shaderCach[(int)MaterialShader.chrome];
            }

            material.SetColor("_baseColor", baseColor);

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Chrome clone = new Paint_Chrome(baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            // The target must be a Paint_Chrome or the cast yields null and the write throws.
            Paint_Chrome clone = target as Paint_Chrome;
            clone.baseColor = baseColor;

            base.CloneParamsTo(target);
        }
        #endregion


    }
}
