/*
 * Draws a flat ring of 30 quads. Each quad maps the whole "slot.ring.tick" atlas region, repeating
 * the tick around the circle. The mesh is built once into the static sMesh, and every instance
 * renders its own instantiated copy, centred in its parent.
 */
using System;
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI.Garage.Tuning
{
    public class IconBorderRing : MeshRendererElement
    {
        static Mesh sMesh;

        public IconBorderRing()
        {
            if (sMesh == null) InitValues();

            cashedObject.meshRenderer.sharedMaterial = material = Element.GetMaterial(shaderNormal);
            cashedObject.ChangeMesh(UnityEngine.Object.Instantiate(sMesh), false);
            RenderMode_Reset();
            material.SetTexture("_MainTex", Atlas.Get("tuning")["slot.ring.tick"].texture);

            this.center = 0.0F.U();
            this.middle = 0.0F.U();
        }

        /// <summary>
        /// Quad i spans from (i-1)/30 to i/30 of a full turn, so i = 1 covers 0 to 12 degrees. Each
        /// quad reuses the previous end angle held in sin0 and cos0. The radii come from the screen
        /// height at first construction; at 1080 px the outer radius is 85.32 and the inner 76.68.
        /// The normals array is assigned without being filled.
        /// </summary>
        void InitValues()
        {
            int pieceCount = 30;
            Vector3[] vertices = new Vector3[pieceCount * 4];
            Vector3[] normals = new Vector3[pieceCount * 4];
            Vector2[] uv = new Vector2[pieceCount * 4];
            int[] triangles = new int[pieceCount * 6];

            float sin0 = 0.0F;
            float cos0 = 1f;
            float radius = Screen.height * 0.158f / 2f;
            float innnerRadius = Screen.height * 0.142f / 2f;
            StyleRect rect = Atlas.Get("tuning")["slot.ring.tick"].uv;
            
            for (int i = 1; i <= pieceCount; i++)
            {
                float pos = (float)i / (float)pieceCount * 2 * Mathf.PI;

                float sin = Mathf.Sin(pos);
                float cos = Mathf.Cos(pos);

                int offset = (i - 1) * 4;
                vertices[offset + 0] = new Vector3(cos0 * innnerRadius, sin0 * innnerRadius, 0f);
                vertices[offset + 1] = new Vector3(cos0 * radius, sin0 * radius, 0f);
                vertices[offset + 2] = new Vector3(cos * innnerRadius, sin * innnerRadius, 0f);
                vertices[offset + 3] = new Vector3(cos * radius, sin * radius, 0f);

                uv[offset + 0] = new Vector2(rect.left, rect.top);
                uv[offset + 1] = new Vector2(rect.right, rect.top);
                uv[offset + 2] = new Vector2(rect.left, rect.bottom);
                uv[offset + 3] = new Vector2(rect.right, rect.bottom);

                int offsetT = (i - 1) * 6;
                triangles[offsetT + 0] = offset + 0;
                triangles[offsetT + 1] = offset + 3;
                triangles[offsetT + 2] = offset + 2;
                triangles[offsetT + 3] = offset + 0;
                triangles[offsetT + 4] = offset + 1;
                triangles[offsetT + 5] = offset + 3;
                sin0 = sin;
                cos0 = cos;
            }

            // The first instance's own mesh becomes the shared template that later constructors
            // copy.
            sMesh = cashedObject.mesh;
            sMesh.vertices = vertices;
            sMesh.triangles = triangles;
            sMesh.uv = uv;
            sMesh.normals = normals;
        }
    }
}
