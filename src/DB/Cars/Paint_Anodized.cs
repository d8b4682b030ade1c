/*
 * An anodized paint whose Prepare builds or reuses a material on the shader in cache slot 7. It
 * binds a falloff texture named at construction and a shared noise texture, then runs the base
 * preparation. Clone and CloneParamsTo carry the texture name over, and Remove releases both
 * texture names before the base removal.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Anodized : Paint
    {
        string textureName;

        public Paint_Anodized(string textureName, Color baseColor)
        {
            this.textureName = textureName;
            this.baseColor = baseColor;
        }

        public override void Prepare()
        {
            // The first call creates the material; later calls only switch the shader of the
            // existing one.
            if (material == null)
            {
                _material = new Material(shaderCach[7]);
            }
            else
            {
                _material.shader = shaderCach[7];
            }

            material.SetTexture("_Falloff", LockTexture(textureName));

            material.SetTexture("_noise", LockTexture("shared.noiseWB"));

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Anodized clone = new Paint_Anodized(textureName, baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            Paint_Anodized clone = target as Paint_Anodized;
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
