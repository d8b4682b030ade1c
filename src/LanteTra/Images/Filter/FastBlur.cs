/*
 * Two-pass blur that ping-pongs between a temporary texture and the output for stepCount
 * iterations, using passes 0 and 1 of the FastBlur shader.
 */
using System;
using UnityEngine;

namespace LanteTra.Images.Filter
{
    static class FastBlur
    {
        static bool inited = false;
        static Material naterial;

        public static void Applay(Texture source, RenderTexture dest, float uStep, float vStep, 
            int stepCount)
        {
            if (!inited) Init();

            naterial.SetTexture("_blendText", source);
            // Steps are given in pixels and converted to texture-coordinate fractions, e.g. 2
            // pixels across a 512-wide source becomes about 0.0039.
            naterial.SetFloat("_vStep", uStep / source.width);
            naterial.SetFloat("_uStep", vStep / source.height);

            // With a null dest, a second temporary receives the iterations and is finally blitted
            // to null, which Unity treats as the screen.
            bool noDestMode = dest == null;

            RenderTexture temp1 = RenderTexture.GetTemporary(source.width, source.height);
            RenderTexture temp2 = noDestMode ? RenderTexture.GetTemporary(source.width, source.height): dest;

            for (var i = 0; i < stepCount; i++)
            {
                // Later iterations read the previous result from temp2, so the blur accumulates.
                if (i == 0)
                    naterial.SetTexture("_blendText", source);
                else
                    naterial.SetTexture("_blendText", temp2);

                Graphics.Blit(null, temp1, naterial, 0);

                naterial.SetTexture("_blendText", temp1);
                Graphics.Blit(null, temp2, naterial, 1);
            }

            RenderTexture.ReleaseTemporary(temp1);

            if(noDestMode)
            {
                Graphics.Blit(temp2, dest);
                RenderTexture.ReleaseTemporary(temp2);
            }
        }

        static void Init()
        {
            if (inited) return;

            Shader blurShader = Shader.Find("LanteTra/ImageFilters/FastBlur");

            if (blurShader == null)
                throw new System.Exception("FastBlur effect cant init shader");

            naterial = new Material(blurShader);

            // inited is set only after the material exists, so a failed shader lookup is tried
            // again on the next call.
            inited = true;
        }

        public static void Release()
        {

        }
    }
}
