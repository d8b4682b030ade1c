/*
 * Sets up a gloss car paint on the cached gloss shader, writing its base color into _baseColor
 * each time Prepare runs and handing the rest to the base class.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Gloss : Paint
    {
        public Paint_Gloss(Color baseColor)
        {
            _type = MaterialShader.gloss;
            this.baseColor = baseColor;
        }

        public override void Prepare()
        {
            // Creates the Material on the first call only; afterwards the shader is reassigned on
            // the same instance.
            if (material == null)
            {
                _material = new Material(shaderCach[(int)MaterialShader.gloss]);
            }
            else
            {
                _material.shader = shaderCach[(int)MaterialShader.gloss];
            }
            material.SetColor("_baseColor", baseColor);

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Gloss clone = new Paint_Gloss(baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            // Target must be a Paint_Gloss or the cast yields null and the write throws.
            Paint_Gloss clone = target as Paint_Gloss;
            clone.baseColor = baseColor;

            base.CloneParamsTo(target);
        }
        #endregion
    }
}
