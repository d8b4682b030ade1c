/*
 * Same ping-pong blur as FastBlur but with the FastBlurMobile shader, always writing into dest and
 * keeping the temporary at dest's size.
 */
using System;
using UnityEngine;

namespace LanteTra.Images.Filter
{
    static class FastBlurMobile
    {
        static bool inited = false;
        static Material naterial;

        public static void Applay(Texture source, RenderTexture dest, float uStep, float vStep, int stepCount)
        {
            if (!inited) Init();

            naterial.SetTexture("_blendText", source);
            naterial.SetFloat("_vStep", 1.0f / source.width * uStep);
            naterial.SetFloat("_uStep", 1.0f / source.height * vStep);

            // dest must be non-null, since its size sets the temporary.
            RenderTexture temp1 = RenderTexture.GetTemporary(dest.width, dest.height);
            RenderTexture temp2 = dest;

            // Bilinear filtering is set on all three textures and left in place, including on the
            // caller's source texture.
            source.filterMode = FilterMode.Bilinear;
            temp1.filterMode = FilterMode.Bilinear;
            temp2.filterMode = FilterMode.Bilinear;

            // With stepCount 0 no pass runs and dest keeps its prior content.
            for (var i = 0; i < stepCount; i++)
            {
                if (i == 0)
                    naterial.SetTexture("_blendText", source);
                else
                    naterial.SetTexture("_blendText", temp2);

                Graphics.Blit(null, temp1, naterial, 0);

                naterial.SetTexture("_blendText", temp1);
                Graphics.Blit(null, temp2, naterial, 1);
            }

            RenderTexture.ReleaseTemporary(temp1);
        }

        static void Init()
        {
            if (inited) return;
            inited = true;

            Shader blurShader = Shader.Find("LanteTra/ImageFilters/FastBlurMobile");

            if (blurShader == null)
                throw new System.Exception("FastBlur effect cant init shader");

            naterial = new Material(blurShader);
        }

        public static void Release()
        {

        }
    }
}
