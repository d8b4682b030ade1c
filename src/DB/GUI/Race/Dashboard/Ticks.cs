/*
 * Builds the static tachometer face as a single mesh: 51 radial ticks on an arc and the numerals 0
 * to 10. Every quad is coloured white, or red from the car's maxRPM onward. All geometry is scaled
 * by the screen height, read once in InitSizes, which must run before CreateMesh.
 */
#define RELEASE_VERSION

using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Physic.Car;

namespace DB.GUI.Race.Dashboard
{
    public class Ticks : MeshElement
    {
        private struct NumberData
        {
            public readonly string atlasName;
            public readonly Vector2 position;
            public NumberData(string atlasName, Vector2 position) { this.atlasName = atlasName; this.position = position; }
        }

        CarPhysic targetCar;
        Atlas atlas;

        float sh;

        public Ticks(CarPhysic targetCar, Element parent)
        {
            this.targetCar = targetCar;
            this.atlas = Atlas.Get("race");

            Style("bottom:0.036sh;center:0px;z-index:10;")
                .AppendTo(parent);

            Render_MeshColor(RMode_MeshColor.multiplay);

            InitSizes();
            CreateMesh();
        }

        void InitSizes()
        {
            sh = LanteTra.UI.GUI.active.screenHeight;
        }

        void CreateMesh()
        {
            // The arrays hold (51 + 40) quads. Ticks fill the first 51, and the numerals start
            // right after them at MAX_BIG.
            int MAX_SMALL = 40;
            int MAX_BIG = 51;

            Vector3[] vertices = new Vector3[(MAX_BIG + MAX_SMALL) * 4];
            Vector2[] uvs = new Vector2[vertices.Length];
            Vector3[] normals = new Vector3[vertices.Length];
            Color[] colors = new Color[vertices.Length];
            int[] triangles = new int[(MAX_BIG + MAX_SMALL) * 6];

            StyleRect uvSmall = atlas["dashboard_stroke_big"].uv;
            StyleRect uvBig = atlas["dashboard_stroke_small"].uv;

            float maxRPM = targetCar.engine.maxRPM;

            Color white = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            Color red = new Color(0.929f, 0.3f, 0.141f, 1.0f);

            for (int i = 0; i < MAX_BIG; i++)
            {
                int vOffset = i * 4;
                int tOffset = i * 6;

                // Ticks are spread over 192 degrees, from -186 for i = 0 to 6 for i = 50, with i =
                // 25 at -90. This is the same 192-degree sweep that the needle turns through.
                float angle = (192.0f * i / (MAX_BIG - 1) - 186.0f) * Mathf.Deg2Rad;
                Vector2 direct = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
                Vector2 normal = new Vector2(-direct.y, direct.x);

                // Every fifth tick is big, which gives 11 big ticks (i = 0, 5, ..., 50), one for
                // each numeral 0 to 10.
                bool big = (i % 5) == 0;

                float back = 0.197f;
                // front is computed from back before back is scaled by sh, so this line must stay
                // above the scaling. Big ticks are 0.0157 sh long and small ticks 0.012 sh.
                float front = big ? sh * (back - 0.0157f) : sh * (back - 0.0120f);
                float halfWidth = big ? sh * 0.0033f : sh * 0.0026f;
                StyleRect uv = big ? uvSmall : uvBig;

                back *= sh;

                Vector2 a = direct * back;
                Vector2 b = direct * front;
                Vector2 offset = normal * halfWidth;

                // The quad runs from the inner end b to the outer end a, and is widened by
                // halfWidth on both sides of the tick's direction.
                vertices[vOffset] = b - offset;
                vertices[vOffset + 1] = a - offset;
                vertices[vOffset + 2] = a + offset;
                vertices[vOffset + 3] = b + offset;

                normals[vOffset] = Vector3.forward;
                normals[vOffset + 1] = Vector3.forward;
                normals[vOffset + 2] = Vector3.forward;
                normals[vOffset + 3] = Vector3.forward;

                triangles[tOffset] = vOffset;
                triangles[tOffset + 1] = vOffset + 1;
                triangles[tOffset + 2] = vOffset + 2;
                triangles[tOffset + 3] = vOffset;
                triangles[tOffset + 4] = vOffset + 2;
                triangles[tOffset + 5] = vOffset + 3;

                uvs[vOffset] = new Vector2(uv.left, uv.bottom);
                uvs[vOffset + 1] = new Vector2(uv.left, uv.top);
                uvs[vOffset + 2] = new Vector2(uv.right, uv.top);
                uvs[vOffset + 3] = new Vector2(uv.right, uv.bottom);

                // Each tick stands for 200 RPM, so tick 50 is 10000, matching the needle's full
                // scale. For example, a maxRPM of 7000 turns ticks 35 to 50 red.
                if (i * 200 >= maxRPM)
                {
                    colors[vOffset] = red;
                    colors[vOffset + 1] = red;
                    colors[vOffset + 2] = red;
                    colors[vOffset + 3] = red;
                }
                else
                {
                    colors[vOffset] = white;
                    colors[vOffset + 1] = white;
                    colors[vOffset + 2] = white;
                    colors[vOffset + 3] = white;
                }
            }

            int numberVOffset = MAX_BIG * 4;
            int numberTOffset = MAX_BIG * 6;
            NumberData[] numbers = new NumberData[] {
                new NumberData("dashboard_num_0", new Vector2(-0.178f, -0.0010f)),
                new NumberData("dashboard_num_1", new Vector2(-0.175f, -0.0526f)),
                new NumberData("dashboard_num_2", new Vector2(-0.151f, -0.1020f)),
                new NumberData("dashboard_num_3", new Vector2(-0.115f, -0.1430f)),
                new NumberData("dashboard_num_4", new Vector2(-0.065f, -0.1710f)),
                new NumberData("dashboard_num_5", new Vector2(-0.008f, -0.1820f)),
                new NumberData("dashboard_num_6", new Vector2(0.0490f, -0.1730f)),
                new NumberData("dashboard_num_7", new Vector2(0.1010f, -0.1430f)),
                new NumberData("dashboard_num_8", new Vector2(0.1380f, -0.1020f)),
                new NumberData("dashboard_num_9", new Vector2(0.1590f, -0.0526f)),
                new NumberData("dashboard_num_10", new Vector2(0.1540f, -0.0010f)),
            };

            for (int i = 0; i < numbers.Length; i++)
            {
                NumberData data = numbers[i];
                AtlasSprite number = atlas[data.atlasName];
                StyleRect uv = number.uv;
                // Positions and sprite sizes are stored as fractions of the screen height. Each
                // numeral's quad runs from position to position plus the scaled sprite size.
                Vector2 position = data.position * sh;
                Vector2 halfSize = new Vector2(number.width.value, number.height.value) * sh;

                int vOffset = i * 4 + numberVOffset;
                int tOffset = i * 6 + numberTOffset;

                vertices[vOffset] = new Vector3(position.x, position.y + halfSize.y, 0.0f);
                vertices[vOffset + 1] = new Vector3(position.x, position.y, 0);
                vertices[vOffset + 2] = new Vector3(position.x + halfSize.x, position.y, 0);
                vertices[vOffset + 3] = new Vector3(position.x + halfSize.x, position.y + halfSize.y, 0);

                uvs[vOffset] = new Vector2(uv.left, uv.bottom);
                uvs[vOffset + 1] = new Vector2(uv.left, uv.top);
                uvs[vOffset + 2] = new Vector2(uv.right, uv.top);
                uvs[vOffset + 3] = new Vector2(uv.right, uv.bottom);

                normals[vOffset] = Vector3.forward;
                normals[vOffset + 1] = Vector3.forward;
                normals[vOffset + 2] = Vector3.forward;
                normals[vOffset + 3] = Vector3.forward;

                triangles[tOffset] = vOffset;
                triangles[tOffset + 1] = vOffset + 1;
                triangles[tOffset + 2] = vOffset + 2;
                triangles[tOffset + 3] = vOffset;
                triangles[tOffset + 4] = vOffset + 2;
                triangles[tOffset + 5] = vOffset + 3;

                // Numeral i stands for i * 1000 RPM. For example, a maxRPM of 7000 turns numerals
                // 7 to 10 red, the same cut-off as the ticks.
                bool numberIsRed = i * 1000 >= maxRPM;

                if (numberIsRed)
                {
                    colors[vOffset] = red;
                    colors[vOffset + 1] = red;
                    colors[vOffset + 2] = red;
                    colors[vOffset + 3] = red;
                }
                else
                {
                    colors[vOffset] = white;
                    colors[vOffset + 1] = white;
                    colors[vOffset + 2] = white;
                    colors[vOffset + 3] = white;
                }
            }

            // Everything is written into the element's cached mesh in one pass, replacing whatever
            // that mesh held before.
            Mesh mesh = cashedObject.mesh;
            mesh.Clear();

            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uvs;
            mesh.colors = colors;
            mesh.normals = normals;
            material.SetTexture("_MainTex", atlas.texture);
        }

        public override void Remove()
        {
            base.Remove();
        }
    }
}
