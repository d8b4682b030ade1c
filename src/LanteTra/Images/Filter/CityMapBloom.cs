/*
 * Blits dest through the LenseBlend shader with only _mask set, creating the material on first
 * use.
 */
using System;
using UnityEngine;

namespace LanteTra.Images.Filter
{
    static class CityMapBloom
    {
        static bool inited = false;
        static Material material;

        public static void Applay(Texture mask, RenderTexture dest)
        {
            if (!inited) Init();
            // This class has its own material on the shader it shares with LensBloom, and that
            // material never receives a _lens texture here.
            material.SetTexture("_mask", mask);

            Graphics.Blit(null, dest, material, 0);
        }

        static void Init()
        {
            if (inited) return;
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
