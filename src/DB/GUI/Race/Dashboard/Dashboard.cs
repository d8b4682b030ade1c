/*
 * Builds the dashboard base as one mesh sized from the screen height, then adds the ticks, zones,
 * indicators and needle as children. Each child receives the same target car. Both the size and
 * the mesh are fixed when the dashboard is constructed.
 */
#define RELEASE_VERSION

using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Physic.Car;

namespace DB.GUI.Race.Dashboard
{
    public class Dashboard : MeshElement
    {
        Atlas atlas;
        CarPhysic targetCar;

        Ticks ticks;
        Zones zones;
        Arrow arrow;
        Indicator indicators;

        float sh;
        int pixelWidth, pixelHeight;
        float halfWidth;

        public Dashboard(CarPhysic targetCar, Element parent)
        {
            this.targetCar = targetCar;
            this.atlas = Atlas.Get("race");

            Style("bottom:0.0sh;center:0px;")
                .AppendTo(parent);

            // InitSizes must run first, because CreateMesh builds its vertices from pixelWidth,
            // pixelHeight and halfWidth.
            InitSizes();
            CreateMesh();

            this.ticks = new Ticks(targetCar, this);
            this.zones = new Zones(targetCar, this);
            this.indicators = new Indicator(targetCar, this);
            this.arrow = new Arrow(targetCar, this);
        }

        void InitSizes()
        {
            sh = LanteTra.UI.GUI.active.screenHeight;
            // Sizes are rounded to whole pixels. For example, sh = 1080 gives a width of 432 (from
            // 432.5) and a height of 257 (from 257.148), so halfWidth is 216.
            pixelWidth = (int)(sh * 0.4000 + 0.5);
            pixelHeight = (int)(sh * 0.2381 + 0.5);
            halfWidth = pixelWidth / 2.0f;

            width = new Unit(pixelWidth);
            height = new Unit(pixelHeight);
        }

        void CreateMesh()
        {
            Mesh mesh = cashedObject.mesh;
            mesh.Clear();

            var baseSprite = atlas["dashboard_base"];
            var uv = baseSprite.uv;
            float left = uv.left;
            float right = uv.right;
            float top = uv.top;
            float bottom = uv.bottom;

            // The six vertices form three columns: the left edge, the centre and the right edge.
            // Each column has a top and a bottom vertex, giving two quads side by side.
            Vector3[] vertices = new Vector3[] {
                new Vector3(0, pixelHeight, 0),
                new Vector3(0, 0, 0),
                new Vector3(halfWidth, pixelHeight, 0),
                new Vector3(halfWidth, 0, 0),
                new Vector3(pixelWidth, pixelHeight, 0),
                new Vector3(pixelWidth, 0, 0),
            };

            // The two edge columns use uv.left and the centre column uses uv.right. The right half
            // is therefore the base sprite mirrored, and the sprite only holds the left half.
            Vector2[] uvs = new Vector2[] {
                new Vector2(left, bottom),
                new Vector2(left, top),
                new Vector2(right, bottom),
                new Vector2(right, top),
                new Vector2(left, bottom),
                new Vector2(left, top),
            };

            int[] triangles = new int[] {
                0,1,3,
                0,3,2,

                2,3,5,
                2,5,4,
            };

            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uvs;
            mesh.normals = new Vector3[] { Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward, Vector3.forward };

            material.SetTexture("_MainTex", atlas.texture);
        }

        public override void Remove()
        {
            base.Remove();
        }
    }
}
