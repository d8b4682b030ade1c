/*
 * Sets up a metallic car paint using entry 3 of the shared shader cache, with a named falloff
 * texture and the common noise texture. Prepare locks both by name and Remove releases the same
 * names.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Metallic : Paint
    {
        string textureName;

        public Paint_Metallic(string textureName, Color baseColor)
        {
            this.textureName = textureName;
            this.baseColor = baseColor;
        }

        public override void Prepare()
        {
            // The Material is built once; later Prepare calls reassign shader index 3 on the same
            // instance.
            if (material == null)
            {
                _material = new Material(shaderCach[3]);
            }
            else
            {
                _material.shader = shaderCach[3];
            }

            material.SetTexture("_Falloff", LockTexture(textureName));

            material.SetTexture("_noise", LockTexture("shared.noiseWB"));

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Metallic clone = new Paint_Metallic(textureName, baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            // Target must be a Paint_Metallic; otherwise the cast returns null and the write
            // throws.
            Paint_Metallic clone = target as Paint_Metallic;
            clone.textureName = textureName;

            base.CloneParamsTo(target);
        }
        #endregion

        public override void Remove()
        {
            ReleaseTexture(textureName);
            ReleaseTexture("shared.noiseWB");

            base.Remove();
        }
    }
}
