/*
 * Blits dest through the LenseBlend shader with _lens and _mask bound, creating its own material
 * on the first call.
 */
using System;
using UnityEngine;

namespace LanteTra.Images.Filter
{
    static class LensBloom
    {
        static bool inited = false;
        static Material material;

        public static void Applay(Texture lens, Texture mask, RenderTexture dest)
        {
            if (!inited) Init();

            material.SetTexture("_lens", lens);
            material.SetTexture("_mask", mask);

            Graphics.Blit(null, dest, material, 0);
        }

        static void Init()
        {
            if (inited) return;
            // inited flips before Shader.Find, so if the lookup throws, Init does not run again.
            inited = true;

            Shader shader = Shader.Find("LanteTra/ImageFilters/LenseBlend");

            if (shader == null)
                throw new Exception("LenseBlend effect cant init shader");

            material = new Material(shader);
        }

        public static void Release()
        {

        }
    }
}
