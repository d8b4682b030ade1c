/*
 * Defines two paints: a glass paint that sets its base color on the cached glass shader, and
 * Paint_Missed, which builds its material from missedShader and sets no color or texture. Both
 * reuse an existing Material by swapping its shader and finish through base.Prepare, and Clone
 * makes a fresh instance before copying base parameters into it.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Glass : Paint
    {
        public Paint_Glass(Color baseColor)
        {
            _type = MaterialShader.glass;
            this.baseColor = baseColor;
        }

        public override void Prepare()
        {
            if (material == null)
            {
                _material = new Material(shaderCach[(int)MaterialShader.glass]);
            }
            else
            {
                _material.shader = shaderCach[(int)MaterialShader.glass];
            }
            material.SetColor("_baseColor", baseColor);

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Glass clone = new Paint_Glass(baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            // Target must be a Paint_Glass; any other type makes the cast null and the assignment
            // throw.
            Paint_Glass clone = target as Paint_Glass;
            clone.baseColor = baseColor;

            base.CloneParamsTo(target);
        }
        #endregion
    }

    public class Paint_Missed : Paint
    {
        public Paint_Missed()
        {
            _type = MaterialShader.glass;
        }

        public override void Prepare()
        {
            if (material == null)
            {
                // missedShader is used here instead of any shaderCach entry, so the material built
                // does not depend on _type.
                _material = new Material(missedShader);
            }
            else
            {
                _material.shader = missedShader;
            }

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Missed clone = new Paint_Missed();
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            Paint_Missed clone = target as Paint_Missed;
            
            base.CloneParamsTo(target);
        }
        #endregion
    }
}
