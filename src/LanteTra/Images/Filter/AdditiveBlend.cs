/*
 * Adds a texture into dest with one full-screen blit of the AdditiveBlend shader, with the input
 * bound as _source.
 */
using System;
using UnityEngine;

namespace LanteTra.Images.Filter
{
    static class AdditiveBlend
    {
        static bool inited = false;
        static Material material;

        public static void Applay(Texture source, RenderTexture dest)
        {
            if (!inited) Init();

            material.SetTexture("_source", source);
            // No blit source is given; the shader sees its input only through _source.
            Graphics.Blit(null, dest, material, 0);
        }

        static void Init()
        {
            if (inited) return;
            // inited is set before the shader lookup, so a failed lookup throws once and is not
            // repeated.
            inited = true;

            Shader shader = Shader.Find("LanteTra/ImageFilters/AdditiveBlend");

            if (shader == null)
                throw new Exception("AdditiveBlend effect cant init shader");

            material = new Material(shader);
        }

        public static void Release()
        {

        }
    }
}
