/*
 * Renders dest through the SecureCamera shader with the given frame bound as _frame, building the
 * material on the first call.
 */
using System;
using UnityEngine;

namespace LanteTra.Images.Filter
{
    static class SecureCamera
    {
        static bool inited = false;
        static Material material;

        public static void Applay(Texture frame, RenderTexture dest)
        {
            if (!inited) Init();
            material.SetTexture("_frame", frame);

            Graphics.Blit(null, dest, material, 0);
        }

        static void Init()
        {
            if (inited) return;
            inited = true;

            // A missing shader throws once; inited is already true, so no second lookup follows.
            Shader shader = Shader.Find("LanteTra/ImageFilters/SecureCamera");

            if (shader == null)
                throw new Exception("SecureCamera effect cant init shader");

            material = new Material(shader);
        }

        public static void Release()
        {

        }
    }
}
