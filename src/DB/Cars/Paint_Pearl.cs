/*
 * Sets up a pearl car paint on the cached pearl shader with a named falloff texture and the common
 * noise texture. Prepare locks both textures, Remove releases the same two names and then runs
 * base cleanup, and Clone copies the texture name so the copy can lock the same textures.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Pearl : Paint
    {
        string textureName;

        public Paint_Pearl(string textureName, Color baseColor)
        {
            this.textureName = textureName;
            this.baseColor = baseColor;
            _type = MaterialShader.pearl;
        }

        public override void Prepare()
        {
            // Only the first Prepare allocates a Material; later calls swap the shader on it.
            if (material == null)
            {
                _material = new Material(shaderCach[(int)MaterialShader.pearl]);
            }
            else
            {
                _material.shader = shaderCach[(int)MaterialShader.pearl];
            }

            material.SetTexture("_Falloff", LockTexture(textureName));
            material.SetTexture("_noise", LockTexture("shared.noiseWB"));

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Pearl clone = new Paint_Pearl(textureName, baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            Paint_Pearl clone = target as Paint_Pearl;
            clone.textureName = textureName;

            base.CloneParamsTo(target);
        }
        #endregion


        public override void Remove()
        {
            // Names must match those locked in Prepare, including the shared noise texture.
            ReleaseTexture(textureName);
            ReleaseTexture("shared.noiseWB");

            base.Remove();
        }
    }
}
