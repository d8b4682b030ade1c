/*
 * Draws an arc-shaped RPM track as a ring mesh and drives the "DB/UI/ratioTrack" shader with
 * vectors on an RPM/10000 scale. Those vectors hold the current RPM cutoff, the best shift zone
 * and the good shift zone. The constructor must run InitSizes before CreateMesh, because the mesh
 * needs the radii and creates zoneMaterial, which the later SetVector calls use. The gearbox's
 * onSwitchStart event recomputes the zones, and Update pushes the live RPM every frame. Update
 * also recolours the zone only when the shifting phase changes.
 */
using DB.Physic.Car;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Race.Dashboard
{    
    public class Zones : MeshElement
    {
        CarPhysic targetCar;
        Atlas atlas;

        /// <summary>
        /// Width of the soft edge added around each zone boundary, on the same RPM/10000 scale, so
        /// 0.006 is about 60 RPM.
        /// </summary>
        const float smoothSize = 0.006f;

        public Zones(CarPhysic targetCar, Element parent)
        {
            this.targetCar = targetCar;
            this.atlas = Atlas.Get("race");
            Style("bottom:0.036sh;center:0px;z-index:5;").AppendTo(parent);

            InitSizes();
            CreateMesh();

            // Example: maxRPM 8000 gives 0.8, so the stored cutoff ramps from 0.794 to 0.8 in z
            // and w.
            float normal_RPM = this.targetCar.engine.maxRPM / 10000f;
            current_cutout = new Vector4(0, 0, normal_RPM - smoothSize, normal_RPM);
            zoneMaterial.SetVector("_current_cutoff", new Vector4(0, 0, 1, 1));
            zoneMaterial.SetVector("_goodZone", new Vector4(0f, 0, 0, 0));
            zoneMaterial.SetVector("_bestZone", new Vector4(0, 0, 0, 0));
            RebuildOptimalZone();

            this.targetCar.gearBox.onSwitchStart += gerboxChangeStart;
        }

        float sh;
        float outerRadius;
        float innerRadius;

        void InitSizes()
        {
            // Both radii scale with screen height; at 1080 px the outer radius is about 216.2 and
            // the inner about 113.4.
            sh = LanteTra.UI.GUI.active.screenHeight;
            outerRadius = sh * 0.2002f;
            innerRadius = sh * 0.105f;
        }

        Material zoneMaterial;
        void CreateMesh()
        {            
            // Only 200 of the 224 divisions span the 0–1 range, which leaves halfDiv = 12 extra
            // divisions on each end.
            int divisions = 224;
            int divisionsUsed = 200;
            int halfDiv = (divisions - divisionsUsed) / 2;

            var vertecies = new Vector3[(divisions * 2 + 2) * 4];
            var uvs = new Vector2[vertecies.Length];
            var normales = new Vector3[vertecies.Length];
            var colors = new Color[vertecies.Length];
            var triangles = new int[divisions * 6];
            
            var uvCoords = atlas["dashboard_zones"].uv;
            var uv_lt = new Vector2(uvCoords.left, uvCoords.top);
            var uv_rb = new Vector2(uvCoords.right, uvCoords.bottom);

            float maxRPM = targetCar.engine.maxRPM;

            Color normalColor = new Color(1f, 1f, 1f);
            Color redLightColor = new Color(0.929f, 0.109f, 0.141f);

            zoneMaterial = GetCurrentMaterial();
            zoneMaterial.shader = Shader.Find("DB/UI/ratioTrack");

            // i runs to divisions inclusive, so there are 225 vertex pairs and 224 quads between
            // them.
            for (int i = 0; i <= divisions; i++)
            {
                //rmp(0 - 10000) this order is nedded for vertecies triangle orientation
                float uvAngle = ((float)i - halfDiv) / (float)divisionsUsed;
                // uvAngle runs from -0.06 to 1.06, so the angle sweeps from -197.52° to 17.52°;
                // the 0–1 range covers -186° to 6°.
                float angle = ((192 * uvAngle) - 186) * Mathf.Deg2Rad;
                int i2 = i * 2;
                vertecies[i2] = new Vector3(Mathf.Cos(angle) * outerRadius, Mathf.Sin(angle) * outerRadius, 0);
                vertecies[i2 + 1] = new Vector3(Mathf.Cos(angle) * innerRadius, Mathf.Sin(angle) * innerRadius, 0);

                // Clamping makes the 12 extra divisions at each end repeat the edge texture column
                // and edge position value.
                if (uvAngle < 0) uvAngle = 0;
                if (uvAngle > 1) uvAngle = 1;
                float uvX = Mathf.Lerp(uv_lt.x, uv_rb.x, uvAngle);

                uvs[i2] = new Vector2(uvX, uv_lt.y);
                uvs[i2 + 1] = new Vector2(uvX, uv_rb.y);

                // The red channel carries the clamped position along the arc (0 to 1) for the
                // shader; both vertices of a pair share it.
                colors[i2] = new Color(uvAngle, 0, 0, 0);
                colors[i2 + 1] = new Color(uvAngle, 0, 0, 0);



                // The first pair has no previous pair to join, so triangles start at i = 1 and
                // fill slot (i-1)*6.
                if (i == 0) continue;
                int tri = (i - 1) * 6;
                // For i = 1 (i2 = 2) this emits triangles (1,0,2) and (1,2,3), joining the
                // previous outer/inner pair to the current one.
                triangles[tri + 0] = i2 - 1;
                triangles[tri + 1] = i2 - 2;
                triangles[tri + 2] = i2;
                triangles[tri + 3] = i2 - 1;
                triangles[tri + 4] = i2 + 0;
                triangles[tri + 5] = i2 + 1;

            }
            Mesh m = cashedObject.mesh;
            // Clearing first keeps the new vertex array from being checked against the old
            // triangle indices.
            m.Clear();
            m.vertices = vertecies;
            m.triangles = triangles;
            m.uv = uvs;
            m.colors = colors;
            m.normals = normales;

            material.SetTexture("_MainTex", atlas.texture);
        }

        void gerboxChangeStart(GearBox obj)
        {
            RebuildOptimalZone();
        }

        void RebuildOptimalZone()
        {
            var a = targetCar.gearBox.optimarRatios;
            // c is 1000π/3 ≈ 1047.2, which equals 10000·2π/60, so dividing maps a rad/s value onto
            // the same RPM/10000 scale as the cutoff.
            float c = 1000 * Mathf.PI / 180 * 60;

            //best zone
            float best0 = (a.optimalRatios - a.optimalZone) / c;
            float best1 = (a.optimalRatios + a.optimalZone) / c;
            // Layout is (ramp start, zone start, zone end, ramp end), with smoothSize as the ramp
            // on each side.
            zoneMaterial.SetVector("_bestZone", new Vector4(best0 - smoothSize, best0, best1, best1 + smoothSize));

            //good zone
            float good0 = (a.optimalRatios - a.goodZone) / c;
            float good1;
            // Only the starting shift type gets good-zone room above the optimum; other types end
            // the good zone at the optimum itself.
            if (a.type == ShiftingType.starting)
                good1 = (a.optimalRatios + a.goodZone) / c;
            else good1 = (a.optimalRatios) / c;
            zoneMaterial.SetVector("_goodZone", new Vector4(good0 - smoothSize, good0, good1, good1 + smoothSize));
        }

        Vector4 current_cutout;
        ShiftingState lastShiftingState;
        public override void Update()
        {
            base.Update();
            // Example: 6500 RPM gives x = 0.65 and y = 0.656; z and w keep the values set in the
            // constructor.
            float currentRPM = targetCar.engine.currentRPM / 10000f;
            current_cutout.x = currentRPM;
            current_cutout.y = currentRPM + smoothSize;
            zoneMaterial.SetVector("_current_cutoff", current_cutout);      

            var shiftingStatate = targetCar.gearBox.shiftingPhase;
            // SetColor runs only when the phase changes, and the early and ready phases use the
            // same colour.
            if (shiftingStatate != lastShiftingState)
            {
                lastShiftingState = shiftingStatate;
                switch (shiftingStatate)
                {
                    case ShiftingState.early:
                        zoneMaterial.SetColor("_zoneColor", new Color(0.55f, 1f, 1f, 0.5f));
                        break;
                    case ShiftingState.ready:
                        zoneMaterial.SetColor("_zoneColor", new Color(0.55f, 1f, 1f, 0.5f));
                        break;
                    case ShiftingState.good:
                        zoneMaterial.SetColor("_zoneColor", new Color(0f, 0.75f, 1f, 1f));
                        break;
                    case ShiftingState.best:
                        zoneMaterial.SetColor("_zoneColor", new Color(0f, 1f, 0f, 1f));
                        break;
                    case ShiftingState.late:
                        zoneMaterial.SetColor("_zoneColor", new Color(1f, 0.258824f, 0f));
                        break;
                }
            }
        }

        public override void Remove()
        {
            targetCar.gearBox.onSwitchStart -= gerboxChangeStart;
            base.Remove();
        }
    }    
}
