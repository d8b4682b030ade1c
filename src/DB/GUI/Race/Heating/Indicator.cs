/*
 * Draws a radial heating gauge from ring meshes built in code, whose shader parameters are driven
 * every frame from a shared DB.Physic.Car.TireHeating state. The constructor fixes the radii from
 * the current screen height, then builds a progress arc, a zone overlay on the same arc, a grip
 * arc on the opposite side, a circular timer, a centre sprite and two labels. The progress, grip
 * and timer meshes sample one atlas texture and store each vertex's position along the ring in the
 * red vertex colour. Update only changes material floats and the bonus text and never rebuilds
 * geometry. Remove unloads the zone texture that CreateZoneMesh loaded.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using UnityEngine;

namespace DB.GUI.Race.Heating
{
    public class Indicator : Rect
    {
        /// <summary>
        /// Race atlas; it must be set before the Create* methods run, since they index sprites from
        /// it.
        /// </summary>
        Atlas atlas;
        /// <summary>
        /// Taken from each mesh element in the Create* methods and written in Update, which assumes
        /// all four exist.
        /// </summary>
        Material material_Ratios;
        Material material_Grip;
        Material material_Timer;
        Material material_Zone;

        Label bonusLabel;

        /// <summary>
        /// Cached once in the constructor, so later changes of screen height are not picked up by
        /// the meshes.
        /// </summary>
        float screenHeight;
        /// <summary>
        /// Edge radii of the progress, zone and grip arcs; with screenHeight 1000 they are 247.3
        /// and 105.2.
        /// </summary>
        float outerRadius;
        float innerRadius;

        /// <summary>
        /// Read every frame in Update; this class never writes to it.
        /// </summary>
        DB.Physic.Car.TireHeating heatState;

        public Indicator(DB.Physic.Car.TireHeating heatState)
        {
            Style("width:0.493sh;height:0.493sh;bottom:0.25sh;left:0.026sh;color:#fff1;")
                .AppendToRoot().SetName("heating");
            atlas = Atlas.Get("race");

            this.heatState = heatState;

            // Radii must be set before the Create* calls below, which read them.
            screenHeight = LanteTra.UI.GUI.active.screenHeight;
            outerRadius = screenHeight * 0.2473f;
            innerRadius = screenHeight * 0.1052f;

            CreateProgressMesh();
            CreateZoneMesh();
            CreateGripMesh();
            CreateTimerMesh();
            CreateCenter();

            // Kept only as a local: its text is set once here, unlike bonusLabel.
            Label headLabel = new Label(new ScreenHeight(0.035f), TextAlign.center, TextVAlign.top, null)
                .SetLineHeight(0.8f)
                .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                .SetText(Localization.GetString("race.heating.textLabel"),false)
                .Style("width:100%;height:0.0921sh;center:0px;middle:0.060sh;z-index:10;")
                .AppendTo(this) as Label;

            // Starts at "0%" to match maxBonus's initial 0; Update rewrites it only when the bonus
            // rises.
            bonusLabel = new Label(new ScreenHeight(0.09f), TextAlign.center, TextVAlign.top, null)
                .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                .SetText("0%",false)
                .Style("width:100%;height:0.0921sh;center:0px;middle:-0.05sh;z-index:10;")
                .AppendTo(this) as Label;
        }

        /// <summary>
        /// Builds the heat-ratio arc as a strip of 200 tapered quads plus one cap quad at each end.
        /// Ring vertices fill indices 2 to 403 in outer/inner pairs, the start cap uses 0 and 1 and
        /// the end cap 404 and 405, giving 406 vertices and 202 quads (1212 indices).
        /// </summary>
        void CreateProgressMesh()
        {
            Mesh mesh = new Mesh();
            MeshElement meshElement = new MeshElement(mesh).Style("middle:0.0px;center:0px;").AppendTo(this) as MeshElement;

            int steps = 200;
            int triCount = steps + 2;
            Vector3[] vertices = new Vector3[(triCount + 1) * 2];
            Vector2[] uvs = new Vector2[vertices.Length];
            Color[] colors = new Color[vertices.Length];
            int[] indices = new int[triCount * 6];
            

            AtlasSprite progressBack = atlas["heating_progress_border"];
            AtlasSprite progressFull = atlas["heating_progress_full"];

            Vector2 uvMin = new Vector2(progressBack.uv.left, progressBack.uv.top);
            Vector2 uvMax = new Vector2(progressBack.uv.right, progressBack.uv.bottom);

            // The arc runs from startAngle to -startAngle in 200 equal steps, symmetric about
            // angle zero before the rotation below.
            float startAngle = -2.3073251f; //132#
            float start_stepAngle = -2f * startAngle / steps;

            float progressPadding = 0.95f;
            // Inner vertices use the same angles scaled by 0.95, so the inner edge spans a
            // slightly narrower arc than the outer edge and each quad tapers inward.
            float startAngleTex = startAngle * progressPadding;
            float start_stepAngleTex =start_stepAngle * progressPadding;

            startAngle -= Mathf.PI * 0.5f; //offset to top
            startAngleTex -= Mathf.PI * 0.5f; //offset to top

            material_Ratios = meshElement.GetCurrentMaterial();
            material_Ratios.SetTexture("_MainTex", progressBack.texture);
            material_Ratios.shader = Shader.Find("DB/UI/radial_Progress");
            // Starts empty; Update replaces _progress every frame.
            material_Ratios.SetFloat("_progress", 0f);

            // Only progressBack.texture is bound, so the full sprite is reached through this UV
            // offset inside that same texture.
            float offsetX = progressFull.uv.left - progressBack.uv.left;
            float offsetY = progressFull.uv.top - progressBack.uv.top;
            material_Ratios.SetVector("_DB_offset", new Vector4(offsetX, offsetY));

            // 19 pixels in UV units, about 0.0186 for a 1024-pixel-wide texture. The ring maps
            // only the sprite's middle, leaving the first and last 19 pixels for the caps.
            float progressOutBorder = 19.0f / progressBack.texture.width;
            float progressStart = uvMin.x + progressOutBorder;
            float progressIngoingEnd = uvMax.x - progressOutBorder;

            for (int i = 0; i <= steps; ++i)
            {
                float ratio = (float)i / steps;
                float angle = startAngle + i * start_stepAngle;
                float angleTex = startAngleTex + i * start_stepAngleTex;

                int vertexIndex = i * 2 + 2;
                vertices[vertexIndex] = new Vector3(Mathf.Cos(angle) * outerRadius,
                    Mathf.Sin(angle) * outerRadius,
                    0);
                vertices[vertexIndex + 1] = new Vector3(Mathf.Cos(angleTex) * innerRadius,
                    Mathf.Sin(angleTex) * innerRadius,
                    0);

                float texX = Mathf.Lerp(progressStart, progressIngoingEnd, ratio);

                uvs[vertexIndex] = new Vector2(texX, uvMin.y);
                uvs[vertexIndex + 1] = new Vector2(texX, uvMax.y);

                // Red holds the position along the arc: 0.01 at i = 0, 0.505 at i = 100 and 1.0 at
                // i = 200. The radial_Progress material receives it together with _progress.
                colors[vertexIndex] = new Color(ratio*0.99f+0.01f,0f,0f);
                colors[vertexIndex + 1] = new Color(ratio * 0.99f + 0.01f, 0f, 0f);
            }

            // Each quad joins the pair at vIndex-2/vIndex-1 to the pair at vIndex/vIndex+1 with
            // two triangles. Running i up to triCount also covers both cap quads, the last one
            // reaching vertex 405.
            for (int i = 1; i <= triCount; i++)
            {
                int vIndex = i * 2;
                int tIndex = (i-1) * 6;

                indices[tIndex] = vIndex -1;
                indices[tIndex + 1] = vIndex - 2;
                indices[tIndex + 2] = vIndex;

                indices[tIndex + 3] = vIndex - 1;
                indices[tIndex + 4] = vIndex;
                indices[tIndex + 5] = vIndex + 1;

            }


            // Start cap: the first radial edge, outer to inner, is turned a quarter turn by (x, y)
            // -> (-y, x) and scaled to 0.025 screen heights. This points it backward along the
            // arc, so the cap extends the strip before its first angle.
            Vector3 normal = (vertices[3] - vertices[2]).normalized * (screenHeight * 0.025f);
            float tmpValue = -normal.y;
            normal.y = normal.x;
            normal.x = tmpValue;
            vertices[0] = vertices[2] + normal;
            vertices[1] = vertices[3] + normal;

            // The cap takes the sprite's left edge, the 19-pixel border the ring skips.
            uvs[0] = new Vector2(uvMin.x, uvMin.y);
            uvs[1] = new Vector2(uvMin.x, uvMax.y);

            // Same 0.01 as the first ring pair, so the red ramp stays continuous into the cap.
            colors[0] = new Color(0.01f, 0, 0);
            colors[1] = new Color(0.01f, 0, 0);

            int lastVertexIndex = steps * 2 + 2;
            // The edge is now taken inner to outer, the reverse of the start cap, so the same
            // rotation points forward and the cap extends past the last angle.
            normal = (vertices[lastVertexIndex] - vertices[lastVertexIndex + 1]).normalized * (screenHeight * 0.025f);
            tmpValue = -normal.y;
            normal.y = normal.x;
            normal.x = tmpValue;
            vertices[lastVertexIndex + 2] = vertices[lastVertexIndex] + normal;
            vertices[lastVertexIndex + 3] = vertices[lastVertexIndex + 1] + normal;

            uvs[lastVertexIndex + 2] = new Vector2(uvMax.x, uvMin.y);
            uvs[lastVertexIndex + 3] = new Vector2(uvMax.x, uvMax.y);

            
            // Same 1.0 as the last ring pair.
            colors[lastVertexIndex + 2] = new Color(1f, 0, 0);
            colors[lastVertexIndex + 3] = new Color(1f, 0, 0);

            mesh.vertices = vertices;
            mesh.triangles = indices;
            mesh.uv = uvs;
            mesh.colors = colors;
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Builds the zone overlay on the same tapered arc as the progress mesh, but with no caps
        /// and no vertex colours: 201 vertex pairs from index 0 and 200 quads. U runs 0 to 1 along
        /// the arc, and V is 1 on the outer edge and 0 on the inner, over a separate whole texture.
        /// </summary>
        void CreateZoneMesh()
        {
            // Kept in a field so Remove can unload it.
            zoneTexture = Resources.Load<Texture2D>("texture/race.heating.segments");

            Mesh mesh = new Mesh();
            // z-index 15 puts it above the timer mesh at 10 and the progress and grip meshes,
            // which set none.
            MeshElement meshElement = new MeshElement(mesh).Style("middle:0.0px;center:0px;z-index:15;").AppendTo(this) as MeshElement;

            int steps = 200;
            Vector3[] vertices = new Vector3[(steps + 1) * 2];
            Vector2[] uvs = new Vector2[vertices.Length];
            int[] indices = new int[steps * 6];

            float startAngle = -2.3073251f; //132#
            float start_stepAngle = -2f * startAngle / steps;

            float progressPadding = 0.95f;
            float startAngleTex = startAngle * progressPadding;
            float start_stepAngleTex = start_stepAngle * progressPadding;

            startAngle -= Mathf.PI * 0.5f; //offset to top
            startAngleTex -= Mathf.PI * 0.5f; //offset to top

            material_Zone = meshElement.GetCurrentMaterial();
            material_Zone.SetTexture("_MainTex", zoneTexture);
            material_Zone.shader = Shader.Find("DB/UI/heatOptimalZone");

            for (int i = 0; i <= steps; ++i)
            {
                float ratio = (float)i / steps;
                float angle = startAngle + i * start_stepAngle;
                float angleTex = startAngleTex + i * start_stepAngleTex;

                int vertexIndex = i * 2;
                vertices[vertexIndex] = new Vector3(Mathf.Cos(angle) * outerRadius,
                    Mathf.Sin(angle) * outerRadius,
                    0);
                vertices[vertexIndex + 1] = new Vector3(Mathf.Cos(angleTex) * innerRadius,
                    Mathf.Sin(angleTex) * innerRadius,
                    0);

                uvs[vertexIndex] = new Vector2(ratio, 1f);
                uvs[vertexIndex + 1] = new Vector2(ratio, 0f);

                // The first pair has no earlier pair to form a quad with, so quads start at i = 1,
                // quad i-1 filling indices (i-1)*6 to (i-1)*6+5.
                if (i == 0)
                    continue;
                int tIndex = (i - 1) * 6;

                indices[tIndex] = vertexIndex - 1;
                indices[tIndex + 1] = vertexIndex - 2;
                indices[tIndex + 2] = vertexIndex;

                indices[tIndex + 3] = vertexIndex - 1;
                indices[tIndex + 4] = vertexIndex;
                indices[tIndex + 5] = vertexIndex + 1;
            }

            mesh.vertices = vertices;
            mesh.triangles = indices;
            mesh.uv = uvs;
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Builds the grip arc with the same layout as the progress mesh (406 vertices, 202 quads
        /// including caps). It is shorter, centred on the opposite side and has its red ramp
        /// reversed.
        /// </summary>
        void CreateGripMesh()
        {
            Mesh mesh = new Mesh();
            MeshElement meshElement = new MeshElement(mesh).Style("middle:0.0px;center:0px;").AppendTo(this) as MeshElement;

            int steps = 200;
            int triCount = steps+2;
            Vector3[] vertices = new Vector3[(triCount + 1) * 2];
            Vector2[] uvs = new Vector2[vertices.Length];
            Color[] colors = new Color[vertices.Length];
            int[] indices = new int[triCount * 6];


            AtlasSprite progressBack = atlas["heating_progress_border"];
            AtlasSprite progressFull = atlas["heating_grip_full"];

            Vector2 uvMin = new Vector2(progressBack.uv.left, progressBack.uv.top);
            Vector2 uvMax = new Vector2(progressBack.uv.right, progressBack.uv.bottom);

            // The arc spans -0.70162237 to +0.70162237, about 1.40 radians, against about 4.61 for
            // the progress arc.
            float startAngle = -0.70162237f;
            float start_stepAngle = -2f * startAngle / steps;

            float progressPadding = 0.95f;
            float startAngleTex = startAngle * progressPadding;
            float start_stepAngleTex = start_stepAngle * progressPadding;

            // Adding rather than subtracting a quarter turn centres this arc half a turn away from
            // the progress and zone arcs.
            startAngle += Mathf.PI * 0.5f;
            startAngleTex += Mathf.PI * 0.5f;

            material_Grip = meshElement.GetCurrentMaterial();
            material_Grip.SetTexture("_MainTex", progressBack.texture);
            material_Grip.shader = Shader.Find("DB/UI/radial_Progress");
            material_Grip.SetFloat("_progress", 0f);

            float offsetX = progressFull.uv.left - progressBack.uv.left;
            float offsetY = progressFull.uv.top - progressBack.uv.top;
            material_Grip.SetVector("_DB_offset", new Vector4(offsetX, offsetY));

            float progressOutBorder = 19.0f / progressBack.texture.width;
            float progressStart = uvMin.x + progressOutBorder;
            float progressIngoingEnd = uvMax.x - progressOutBorder;

            for (int i = 0; i <= steps; ++i)
            {
                float ratio = (float)i / steps;
                float angle = startAngle + i * start_stepAngle;
                float angleTex = startAngleTex + i * start_stepAngleTex;

                int vertexIndex = i * 2 + 2;
                vertices[vertexIndex] = new Vector3(Mathf.Cos(angle) * outerRadius,
                    Mathf.Sin(angle) * outerRadius,
                    0);
                vertices[vertexIndex + 1] = new Vector3(Mathf.Cos(angleTex) * innerRadius,
                    Mathf.Sin(angleTex) * innerRadius,
                    0);

                float texX = Mathf.Lerp(progressStart, progressIngoingEnd, ratio);

                uvs[vertexIndex] = new Vector2(texX, uvMin.y);
                uvs[vertexIndex + 1] = new Vector2(texX, uvMax.y);

                // Red falls from 1 at i = 0 to 0.01 at i = 200 (0.505 at i = 100), the reverse of
                // the progress mesh. The start cap takes 1 and the end cap 0.01, so the ramp
                // continues into the caps.
                colors[vertexIndex] = new Color(1-ratio * 0.99f, 0f, 0f);
                colors[vertexIndex + 1] = new Color(1 - ratio * 0.99f, 0f, 0f);
            }

            for (int i = 1; i <= triCount; i++)
            {
                int vIndex = i * 2;
                int tIndex = (i - 1) * 6;

                indices[tIndex] = vIndex - 1;
                indices[tIndex + 1] = vIndex - 2;
                indices[tIndex + 2] = vIndex;

                indices[tIndex + 3] = vIndex - 1;
                indices[tIndex + 4] = vIndex;
                indices[tIndex + 5] = vIndex + 1;

            }


            // Caps are built as in CreateProgressMesh: the start cap extends backward and the end
            // cap forward by 0.025 screen heights.
            Vector3 normal = (vertices[3] - vertices[2]).normalized * (screenHeight * 0.025f);
            float tmpValue = -normal.y;
            normal.y = normal.x;
            normal.x = tmpValue;
            vertices[0] = vertices[2] + normal;
            vertices[1] = vertices[3] + normal;

            uvs[0] = new Vector2(uvMin.x, uvMin.y);
            uvs[1] = new Vector2(uvMin.x, uvMax.y);

            colors[0] = new Color(1f, 0, 0);
            colors[1] = new Color(1f, 0, 0);


            int lastVertexIndex = steps * 2 + 2;
            normal = (vertices[lastVertexIndex] - vertices[lastVertexIndex + 1]).normalized * (screenHeight * 0.025f);
            tmpValue = -normal.y;
            normal.y = normal.x;
            normal.x = tmpValue;
            vertices[lastVertexIndex + 2] = vertices[lastVertexIndex] + normal;
            vertices[lastVertexIndex + 3] = vertices[lastVertexIndex + 1] + normal;

            uvs[lastVertexIndex + 2] = new Vector2(uvMax.x, uvMin.y);
            uvs[lastVertexIndex + 3] = new Vector2(uvMax.x, uvMax.y);


            colors[lastVertexIndex + 2] = new Color(0.01f, 0, 0);
            colors[lastVertexIndex + 3] = new Color(0.01f, 0, 0);
            colors[lastVertexIndex] = new Color(0.01f, 0, 0);
            colors[lastVertexIndex + 1] = new Color(0.01f, 0, 0);

            mesh.vertices = vertices;
            mesh.triangles = indices;
            mesh.uv = uvs;
            mesh.colors = colors;
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Builds a closed ring of constant width, 150 quads around one turn. Unlike the arcs it
        /// has no taper and no caps, and it maps the full width of the timer sprite with no border
        /// kept.
        /// </summary>
        void CreateTimerMesh()
        {
            Mesh mesh = new Mesh();
            MeshElement meshElement = new MeshElement(mesh).Style("middle:0.0px;center:0px;z-index:10;").AppendTo(this) as MeshElement;

            int steps = 150;
            Vector3[] vertices = new Vector3[(steps + 1) * 2];
            int[] indices = new int[steps * 6];
            Vector2[] uvs = new Vector2[vertices.Length];
            Color[] colors = new Color[vertices.Length];

            // This local innerRadius hides the field. At screenHeight 1000 the ring spans radii
            // 101.7 to 128.
            float radius = screenHeight * 0.128f;
            float innerRadius = radius - screenHeight * 0.0263f;

            
            AtlasSprite progressBack = atlas["heating_timer_back"];
            AtlasSprite progressFull = atlas["heating_timer_full"];

            Vector2 uvMin = new Vector2(progressBack.uv.left, progressBack.uv.top);
            Vector2 uvMax = new Vector2(progressBack.uv.right, progressBack.uv.bottom);

            material_Timer = meshElement.GetCurrentMaterial();
            material_Timer.shader = Shader.Find("DB/UI/radial_Progress");
            material_Timer.SetTexture("_MainTex", progressBack.texture);
            material_Timer.SetFloat("_nitroCharge", 1f);
            float offsetX = progressFull.uv.left - progressBack.uv.left;
            float offsetY = progressFull.uv.top - progressBack.uv.top;
            material_Timer.SetVector("_DB_offset", new Vector4(offsetX, offsetY));

            for (int i = 0; i <= steps; ++i)
            {
                float ratio = (float)i / steps;
                // Starts at -π/2, the direction the progress arc is centred on, and grows by one
                // turn as ratio goes 0 to 1; i = 75 gives about 1.5708.
                float angle = 6.2831f * ratio - 1.5707f;

                int vertexIndex = i * 2;
                vertices[vertexIndex] = new Vector3(Mathf.Cos(angle) * radius,
                    Mathf.Sin(angle) * radius,
                    0);
                vertices[vertexIndex + 1] = new Vector3(Mathf.Cos(angle) * innerRadius,
                    Mathf.Sin(angle) * innerRadius,
                    0);

                float texX = Mathf.Lerp(uvMin.x, uvMax.x, ratio);
                uvs[vertexIndex] = new Vector2(texX, uvMin.y);
                uvs[vertexIndex + 1] = new Vector2(texX, uvMax.y);

                // Red ramps 0 to 1 around the ring, as in the arcs but with no 0.01 floor.
                colors[vertexIndex] = new Color(ratio, 0, 0);
                colors[vertexIndex + 1] = new Color(ratio, 0, 0);

                if (i == 0)
                    continue;


                int tIndex = (i - 1) * 6;

                indices[tIndex] = vertexIndex - 1;
                indices[tIndex + 1] = vertexIndex - 2;
                indices[tIndex + 2] = vertexIndex;

                indices[tIndex + 3] = vertexIndex - 1;
                indices[tIndex + 4] = vertexIndex;
                indices[tIndex + 5] = vertexIndex + 1;
            }
 
            mesh.vertices = vertices;
            mesh.triangles = indices;
            mesh.uv = uvs;
            mesh.colors = colors;
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Adds the centre sprite at 0.22 screen heights square, with no z-index.
        /// </summary>
        void CreateCenter()
        {
            atlas = Atlas.Get("race");

            Element centerShine=new TexturedRect().
                SetSprite(atlas["heating_center"],SpriteSetMode.textureAndSize,0,0).
                Style("center:0px;middle:0px;width:0.22sh;height:0.22sh;").
                AppendTo(this);
        }

        /// <summary>
        /// Pushes the shared heat state into the shader floats each frame. Nothing is clamped here,
        /// so the state's values reach the shaders unchanged.
        /// </summary>
        public override void Update()
        {
            base.Update();

            material_Ratios.SetFloat("_progress", heatState.currentRatio);

            material_Grip.SetFloat("_progress", heatState.progress);
            // timeLast 3.5 gives 0.5, and anything above 7 gives more than 1.
            material_Timer.SetFloat("_progress", heatState.timeLast / 7f);

            material_Zone.SetFloat("_zonePosition", heatState.optimalRation);
            material_Zone.SetFloat("_zoneSize", heatState.optimalZone);


            // Truncates to whole percent, so maximumProgress 0.427 gives 42. The label changes
            // only on a rise, so it shows the highest bonus seen.
            int newBonus = (int)(heatState.maximumProgress * 100);

            if (newBonus > maxBonus)
            {
                maxBonus = newBonus;
                bonusLabel.SetText(maxBonus.ToString()+'%',false);
            }
        }

        /// <summary>
        /// Highest whole percentage shown so far; it starts at 0 to match the initial "0%".
        /// </summary>
        int maxBonus;
        Texture2D zoneTexture;

        /// <summary>
        /// Unloads the zone texture after removing the element. The check skips the call when the
        /// load gave nothing, since a missing Unity object tests false.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            if (zoneTexture)
                Resources.UnloadAsset(zoneTexture);
        }
    }
}
