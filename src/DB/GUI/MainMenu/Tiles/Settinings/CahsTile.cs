/*
 * Builds a tall settings tile that shows disk-cache usage: a dark title bar, a ring-shaped
 * progress mesh, the used size in megabytes, and a clear button. The ring's fill is
 * used/(used+available), passed to a radial-progress shader. CreateMesh builds the ring as a
 * triangle strip of 161 inner/outer vertex pairs, with UVs spanning the empty sprite and the angle
 * fraction stored in the vertex colour.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra;


using System.Xml.Serialization;

namespace DB.GUI.MainMenu.Tiles.Settinings
{
    public class Cash : Tile
    {
        Material inticatorMaterial;

        public Cash()
            : base(Tile.TileSize.tall)
        {
            back.SetSprite(atlas["tile.back.cach"], SpriteSetMode.textureOnly);


            // Статус-бар
            Element statusBar =  new TexturedRect().
                Style("width:100%;height:0.0697sh;top:0px;color:#000c;").
                AppendTo(back);

            Element title = new Label(new ScreenHeight(0.046f), TextAlign.center, TextVAlign.top)
                .SetText(Localization.GetString("mainMenu.settings.cach.title"))
                .Style("width:100%;top:0.005sh;")
                .AppendTo(statusBar);

            long used = Caching.spaceOccupied;
            long avalable = Caching.maximumAvailableDiskSpace;
            // Any available space above 1 GiB is treated as 512 MiB. For example, 256 MiB used
            // with capped availability gives progress 256/768, about 0.33.
            if (avalable > 1024*1024*1024)
            {
                avalable = 512 * 1024 * 1024;
            }
            // 1048576 is the number of bytes in a MiB, so 52428800 bytes is displayed as "50.0
            // MB".
            float usedMB = (float)used / 1048576.0f;

            CreateMesh((float)used / (float)(used + avalable));



            new Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText(Localization.GetString("garage.burger.cash.used"))
                .SDF_SetThreshold(0.1f, 0.5f)
                .Style("width:100%;height:0.05sh;top:0.20sh;color:#ccc;")
                .AppendTo(back);
            new Label(new Unit(0.065f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SDF_SetThreshold(0.04f, 0.5f)
                .SetText(usedMB.ToString("0.0") + " MB")
                .SDF_SetThreshold(0.1f, 0.5f)
                .Style("width:100%;height:0.05sh;top:0.22sh;")
                .AppendTo(back);


            new ClearCashButton()
                .Style("center:0px;bottom:0.007sh;")
                .AppendTo(back);

        }

        void CreateMesh(float occupiedSpace)
        {
            float height = LanteTra.UI.GUI.active.screenHeight;

            Mesh mesh = new Mesh();
            MeshElement mElement = new MeshElement(mesh).
                Style("middle:-0.017sh;center:0px;").
                AppendTo(back) as MeshElement;

            // 160 segments need 161 vertex pairs, because the last pair repeats the first angle to
            // close the ring. That gives 322 vertices and 960 triangle indices.
            int xSegments = 160;
            Vector3[] vers = new Vector3[(xSegments + 1) * 2];
            int[] tris = new int[xSegments * 6];
            Vector2[] uvs = new Vector2[vers.Length];
            Color[] colors = new Color[vers.Length];

            // The radii are in pixels from screen height. On a 1080 px tall screen, the outer
            // radius is about 153 px and the inner about 123 px.
            float outerRadious = height * 0.142f;
            float innerRadious = outerRadious - (height * 0.0286f);


            AtlasSprite procSpriteEmpty = atlas["caching.space.empty"];
            AtlasSprite procSpriteFull = atlas["caching.space.full"];

            Vector2 uv_01 = new Vector2(procSpriteEmpty.uv.left, procSpriteEmpty.uv.top);
            Vector2 uv_02 = new Vector2(procSpriteEmpty.uv.right, procSpriteEmpty.uv.bottom);


            inticatorMaterial = mElement.GetCurrentMaterial();

            inticatorMaterial.SetTexture("_MainTex", procSpriteEmpty.texture);
            inticatorMaterial.shader = Shader.Find("DB/UI/radial_Progress");

            inticatorMaterial.SetFloat("_progress", occupiedSpace);

            // The shader receives the UV distance from the empty sprite to the full sprite as
            // _DB_offset.
            float fullWidth = procSpriteFull.uv.left - procSpriteEmpty.uv.left;
            float fullHeght = procSpriteFull.uv.top - procSpriteEmpty.uv.top;

            inticatorMaterial.SetVector("_DB_offset", new Vector4(fullWidth, fullHeght));


            for (int i = 0; i <= xSegments; i++)
            {
                float phi = (float)i / (float)xSegments;
                // The angle runs from about -π/2 to 3π/2, so the first pair sits at (0, -r) and
                // the ring goes once around.
                float teta = 6.2831f * phi - 1.5707f;
                int index = i * 2;

                vers[index] = new Vector3(Mathf.Cos(teta) * outerRadious, Mathf.Sin(teta) * outerRadious, 0);
                vers[index + 1] = new Vector3(Mathf.Cos(teta) * innerRadious, Mathf.Sin(teta) * innerRadious, 0);

                // U sweeps across the empty sprite's width with the angle fraction, outer vertices
                // take its top V and inner ones its bottom V, and the red channel carries the same
                // 0..1 fraction.
                float u = Mathf.Lerp(uv_01.x, uv_02.x, phi);
                uvs[index] = new Vector2(u, uv_01.y);
                uvs[index + 1] =  new Vector2(u, uv_02.y);

                colors[index] =  new Color(phi,0,0);
                colors[index+1] = new Color(phi, 0, 0);

                if (i == 0)
                {
                    continue;
                }
                // Segment i joins pair i-1 to pair i with two triangles. For i = 1, these are (1,
                // 0, 2) and (1, 2, 3).
                int triIndex = (i - 1) * 6;
                
                tris[triIndex + 0] = index - 1;
                tris[triIndex + 1] = index - 2;
                tris[triIndex + 2] = index + 0;

                tris[triIndex + 3] = index - 1;
                tris[triIndex + 4] = index + 0;
                tris[triIndex + 5] = index + 1;
            }
            mesh.vertices = vers;
            mesh.triangles = tris;
            mesh.uv = uvs;
            mesh.colors = colors;
            mesh.RecalculateBounds();

        }
    }
}
