/*
 * Runs the nitro button in the race HUD. The constructor builds a background sprite with an icon
 * and a 250-segment ring mesh whose shader draws the charge, and subscribes to the engine's nitro
 * status event. While a finger is held on the button, nitro is enabled, and it is disabled when
 * that touch ends. Each Update copies the engine's normalised charge into the shader's
 * _nitroCharge. It also keeps the last eight values in a ring buffer so the shader can draw the
 * older charge as _nitroHistory. Reset puts both shader values back to full.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra;
using DB.Physic.Car;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Race
{
    public class NitroController: Rect
    {
        TexturedRect buttonHolder;
        TexturedRect nitro_icon;
        CarPhysic targetCar;
        Material inticatorMaterial;
        /// <summary>
        /// Ring buffer of the last eight charge values, written at historyIndex. After historyIndex
        /// advances, the slot it points to holds the value from eight updates earlier.
        /// </summary>
        float[] chargeHistory;
        int historyIndex;
        float currentCharge;
        /// <summary>
        /// True while a touch holds nitro on. It stops a second finger from enabling nitro again
        /// and from attaching a second end handler.
        /// </summary>
        bool buisy;
        bool needUpdateCharge;
        /// <summary>
        /// Set while the delayed history value differs from the current charge, so the -0.5 value
        /// is written only once after the two match again.
        /// </summary>
        bool needUpdateHistory;

        public NitroController(CarPhysic targetCar, Element parent)
        {
            Style("height:50%;width:0.25sh;left:0.12sh;bottom:0.02sh;").SetName("Nitro controller")
                .AppendTo(parent);
          
            var visPart = Atlas.Get("race");

            buttonHolder = new TexturedRect().SetSprite(visPart["nitro_back"], SpriteSetMode.textureAndSize)
                .Style("bottom:0.2171sh;center:0px;")
                .AppendTo(this) as TexturedRect;
            this.targetCar = targetCar;

            buttonHolder.OnFingerDown(FingerDown);

            targetCar.engine.onNitroStatusChange += NitroStatusChanged;

            // Screen height in pixels; the ring radii below are fractions of it.
            float sh = parent.owner.screenHeight;
            currentCharge = 1f;
            chargeHistory = new float[]
            {
                1, 1, 1, 1, 1, 1, 1, 1
            };

            nitro_icon = new TexturedRect().SetSprite(visPart["nitro_icon"], SpriteSetMode.textureAndSize)
                .Style("center:0px;middle:0px;")
                .AppendTo(buttonHolder) as TexturedRect;

            var mesh = new Mesh();
            var indicator = new MeshElement(mesh, false)
                .Style("middle:0.0px;center:0px;")
                .AppendTo(buttonHolder) as MeshElement;

            // Each of the 251 points from 0 to einCount gives an outer and an inner vertex, so
            // there are 502 vertices. There are 250 quads of two triangles each, so 1500 indices.
            int einCount = 250;
            var verts = new Vector3[(einCount + 1) * 2];
            var tris = new int[einCount * 6];
            var uvs = new Vector2[verts.Length];
            var cols = new Color[verts.Length];
            // The ring is 0.095 screen heights out and 0.0223 screen heights thick. For example,
            // sh = 1000 gives an outer radius of 95 px and an inner radius of 72.7 px.
            float outerR = sh * 0.0950f;
            float innerR = outerR - sh * 0.0223f;

            AtlasSprite emptyIndicatorSprite = visPart["nitro_empty"];
            AtlasSprite fullIndicatorSprite = visPart["nitro_full"];

            Vector2 emptyIndicatorLeftTop = new Vector2(emptyIndicatorSprite.uv.left, emptyIndicatorSprite.uv.top);
            Vector2 emptyIndicatorBottomRight = new Vector2(emptyIndicatorSprite.uv.right, emptyIndicatorSprite.uv.bottom);

            
            inticatorMaterial = indicator.GetCurrentMaterial();
            inticatorMaterial.SetTexture("_MainTex", emptyIndicatorSprite.texture);
            inticatorMaterial.shader = Shader.Find("DB/UI/nitroIndicator");
            inticatorMaterial.SetFloat("_nitroCharge", 1f);

            // The mesh UVs only address the empty sprite. The shift from the empty sprite's UV
            // origin to the full sprite's is handed to the shader as _DB_offset.
            float offsetX = fullIndicatorSprite.uv.left - emptyIndicatorSprite.uv.left;
            float offsetY = fullIndicatorSprite.uv.top - emptyIndicatorSprite.uv.top;

            inticatorMaterial.SetVector("_DB_offset", new Vector4(offsetX, offsetY));


            // t runs from 0 to 1 inclusive and the angle starts at -π/2 and sweeps one full turn.
            // The last point therefore lands on the first and closes the ring.
            for (int i = 0; i <= einCount; ++i)
            {
                float t = (float)i / (float)einCount;
                float angle = 2f * Mathf.PI * t - Mathf.PI / 2f;

                int offset = i * 2;

                verts[offset + 0] =
                    new Vector3(Mathf.Cos(angle) * outerR, Mathf.Sin(angle) * outerR, 0f);

                verts[offset + 1] =
                    new Vector3(Mathf.Cos(angle) * innerR, Mathf.Sin(angle) * innerR, 0f);

                // U follows the ring across the sprite's width. The outer vertex takes the
                // sprite's top V and the inner vertex its bottom V.
                float uvX = Mathf.Lerp(emptyIndicatorLeftTop.x, emptyIndicatorBottomRight.x, t);

                uvs[offset + 0] = new Vector2(uvX, emptyIndicatorLeftTop.y);
                uvs[offset + 1] = new Vector2(uvX, emptyIndicatorBottomRight.y);

                // The red channel carries t, so every vertex holds its fraction along the ring (0
                // at the start, 1 at the end) for the shader.
                cols[offset + 0] = new Color(t, 0f, 0f);
                cols[offset + 1] = new Color(t, 0f, 0f);

                // The first point has no previous pair to form a quad with.
                if (i == 0)
                    continue;

                // Segment i joins pair i-1 (outer offset-2, inner offset-1) to pair i (outer
                // offset, inner offset+1). For example, i = 1 gives triangles 1,0,2 and 1,2,3.
                int indexOffset = (i - 1) * 6;
                tris[indexOffset + 0] = offset - 1;
                tris[indexOffset + 1] = offset - 2;
                tris[indexOffset + 2] = offset + 0;
                tris[indexOffset + 3] = offset - 1;
                tris[indexOffset + 4] = offset + 0;
                tris[indexOffset + 5] = offset + 1;
            }

            mesh.vertices = verts;
            mesh.triangles = tris;
            mesh.uv = uvs;
            mesh.colors = cols;
            // Bounds are computed after the vertices are assigned.
            mesh.RecalculateBounds();
        }


        /// <summary>
        /// Enables nitro once per touch. The touch's onEnded handler clears buisy and disables
        /// nitro, so nitro lasts exactly as long as that finger stays down.
        /// </summary>
        void FingerDown(Element sender, LanteTra.UI.Event evnt)
        {
            if (buisy)
                return;

            buisy = true;
            var touchState = evnt.touchState;

            targetCar.engine.EnableNitro();

            touchState.onEnded += t =>
                {
                    buisy = false;
                    targetCar.engine.DisableNitro();
                };
        }

        /// <summary>
        /// When nitro switches off, the engine's charge is pushed to the shader at once rather than
        /// waiting for the next Update.
        /// </summary>
        void NitroStatusChanged(bool status)
        {
            if (status)
            {
                needUpdateCharge = true;
            }
            else
            {
                needUpdateCharge = false;
                inticatorMaterial.SetFloat("_nitroCharge", targetCar.engine.nitroNormalCharge);

            }
        }

        public override void Update()
        {
            base.Update();
            // The shader property is written only when the engine's charge actually changes.
            if (targetCar.engine.nitroNormalCharge != currentCharge)
            {
                currentCharge = targetCar.engine.nitroNormalCharge;
                inticatorMaterial.SetFloat("_nitroCharge", currentCharge);
            }

            // Worked case: the buffer is all 1 and the charge drops to 0.9. For the next seven
            // updates the oldest slot still holds 1, so _nitroHistory is 1. On the eighth update
            // every slot is 0.9 and -0.5 is sent once.
            chargeHistory[historyIndex] = currentCharge;
            ++historyIndex;
            if (historyIndex >= chargeHistory.Length)
                historyIndex = 0;

            if (chargeHistory[historyIndex] != currentCharge)
            {
                needUpdateHistory = true;
                inticatorMaterial.SetFloat("_nitroHistory", chargeHistory[historyIndex]);
            }
            else
            {
                if (needUpdateHistory)
                {
                    inticatorMaterial.SetFloat("_nitroHistory", -.5f);
                    needUpdateHistory = false;
                }                
            }
        }

        /// <summary>
        /// Only the shader values are reset; currentCharge and chargeHistory stay as they are.
        /// Returns this for chaining.
        /// </summary>
        public NitroController Reset()
        {
            inticatorMaterial.SetFloat("_nitroCharge", 1);
            inticatorMaterial.SetFloat("_nitroHistory", 0);
            return this;
        }

        public override void Remove()
        {
            base.Remove();
        }
    }
}
