/*
 * Combines two textures into dest in one full-screen blit of the AlphaMerge shader, bound as
 * _color and _alpha; the material is created on the first call.
 */
using System;
using UnityEngine;

namespace LanteTra.Images.Filter
{
    static class ColorAlphaMerge
    {
        static bool inited = false;
        static Material material;

        public static void Applay(Texture color, Texture alpha, RenderTexture dest)
        {
            if (!inited) Init();

            material.SetTexture("_color", color);
            material.SetTexture("_alpha", alpha);

            Graphics.Blit(null, dest, material, 0);
        }

        static void Init()
        {
            if (inited) return;
            inited = true;

            // Shader.Find locates only shaders included in the build, and a null result throws
            // here.
            Shader shader = Shader.Find("LanteTra/ImageFilters/AlphaMerge");

            if (shader == null)
                throw new Exception("AlphaMerge effect cant init shader");

            material = new Material(shader);
        }

        public static void Release()
        {

        }
    }
}
