/*
 * Sets up a mate car paint on the cached mate shader with a named falloff texture and the common
 * noise texture. Prepare locks both by name, Remove releases the same two names before the base
 * cleanup, and Clone passes the texture name on so the copy locks the same textures.
 */
using UnityEngine;

namespace DB.Cars
{
    public class Paint_Mate : Paint
    {
        /// <summary>
        /// Key for LockTexture and ReleaseTexture; Remove depends on it still matching what Prepare
        /// locked.
        /// </summary>
        string textureName;

        public Paint_Mate(string textureName, Color baseColor)
        {
            this.textureName = textureName;
            this.baseColor = baseColor;
            _type = MaterialShader.mate;
        }

        public override void Prepare()
        {
            if (material == null)
            {
                _material = new Material(shaderCach[(int)MaterialShader.mate]);

            }
            else
            {
                _material.shader = shaderCach[(int)MaterialShader.mate];
            }

            material.SetTexture("_Falloff", LockTexture(textureName));

            material.SetTexture("_noise", LockTexture("shared.noiseWB"));

            base.Prepare();
        }

        #region copy-paste
        public override Paint Clone()
        {
            Paint_Mate clone = new Paint_Mate(textureName, baseColor);
            CloneParamsTo(clone);

            return clone;
        }

        protected override void CloneParamsTo(Paint target)
        {
            Paint_Mate clone = target as Paint_Mate;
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
