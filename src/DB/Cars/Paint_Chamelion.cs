/*
 * Sets up a car paint on the chamelion shader from the shared shader cache, feeding it a named
 * falloff texture and the common noise texture. Prepare locks both textures by name, Remove
 * releases the same two names, and Clone carries the texture name over so the copy locks the same
 * ones.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Chamelion : Paint
    {
        string textureName;

        public Paint_Chamelion(string textureName, Color baseColor)
        {
            this.textureName = textureName;
            this.baseColor = baseColor;
            _type = MaterialShader.chamelion;
        }

        public override void Prepare()
        {
            // The first Prepare creates the Material; later calls only swap its shader, keeping
            // the same instance.
            if (material == null)
            {
                _material = new Material(shaderCach[(int)MaterialShader.chamelion]);
            }
            else
            {
                _material.shader = shaderCach[(int)MaterialShader.chamelion];
            }

            material.SetTexture("_Falloff", LockTexture(textureName));
            material.SetTexture("_noise", LockTexture("shared.noiseWB"));

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Chamelion clone = new Paint_Chamelion(textureName, baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            // Target must be a Paint_Chamelion, otherwise the cast gives null and the assignment
            // throws.
            Paint_Chamelion clone = target as Paint_Chamelion;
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
