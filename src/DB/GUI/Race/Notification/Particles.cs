/*
 * Plays a one-second burst of three mesh layers, using the plus or minus particle sprite, behind a
 * notification. Prepare must run before any instance is built: it loads the shared mesh and fills
 * the static per-layer data the constructor reads. Each Update moves progress forward and, for
 * each layer, turns it, grows it and sets its opacity from a curve. Curve values above 1 switch
 * the layer to overlay tinting. When the second is up the element removes itself. Release unloads
 * the shared mesh.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LanteTra.UI;
using LanteTra;
using LanteTra.Tools.Unity;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Race.Notification
{
    public class Particles: Rect
    {
        /// <summary>
        /// Per-layer settings: scale range, turn over the lifetime, and opacity curve. Only
        /// startRotation changes per instance, through Randomize.
        /// </summary>
        struct LayerData
        {
            public float startScale;
            public float endScale;
            public float startRotation;
            public float rotationOffset;
            public AnimationCurve opacity;

            public void Randomize()
            {
                startRotation = UnityEngine.Random.value * 360f;
            }
        }

        MeshElement[] layers;
        /// <summary>
        /// One mesh shared by every instance; loaded by Prepare and unloaded by Release.
        /// </summary>
        static Mesh mesh_1;
        
        static LayerData[] layersData;
        /// <summary>
        /// Per-layer flag showing whether that layer is in overlay tint mode. It is static, so all
        /// instances share it.
        /// </summary>
        static bool[] alphaOverload;
        float progress;

        public Particles(Element parent, NotificationType type):base()
        {
            Style("center:0px;top:0.1sh;").AppendTo(parent);
            layers = new MeshElement[3];

            var atlas = _BaseNotification.notificationAtlas;
            AtlasSprite texture;

            // Stays an empty sprite for any type other than positive or negative.
            texture = new AtlasSprite();

            switch (type)
            {
                case NotificationType.positive:
                    {
                        texture = atlas["particle.plus"];
                        break;
                    }
                case NotificationType.negative:
                    {
                        texture = atlas["particle.minus"];
                        break;
                    }
            }

            for(int i =0; i < layers.Length; ++i)
            {
                var layer = new MeshElement(mesh_1, true);
                layers[i] = layer;

                layer.Style("left:0px;mtop:0px;")
                    .AppendTo(this)
                    .SetOuter(parent.root);

                // Layers sit at z-index 0, 2 and 4.
                layer.zIndex = i * 2;

                // LayerData is a struct, so the copy is randomised and written back. Without the
                // write-back the new rotation would be lost and Update would read the old one.
                var layerData = layersData[i];
                layerData.Randomize();
                layersData[i] = layerData;

                layer.scale = new Vector2(layerData.startScale, layerData.startScale);
                layer.rotationAngle = layerData.startRotation;

                var material = layer.GetCurrentMaterial();

                material.SetTexture("_MainTex", texture.texture);
                var uv = texture.uv;
                // Offset is the UV rect's top-left corner and scale is its width and height, so
                // the mesh samples only this sprite in the atlas.
                layer.textureOffsetScale = new Vector4(uv.left, uv.top, uv.right - uv.left, uv.bottom - uv.top);
            }
        }

        public override void Remove()
        {
            base.Remove();
        }

        public static void Prepare()
        {
            // The mesh is reloaded on every Prepare. The layer data is built only the first time,
            // from the screen height at that moment.
            mesh_1 = Resources.Load<Mesh>("models/gui/race/particles_0");

            //layersData load

            if (layersData == null)
            {
                var sh = LanteTra.UI.GUI.active.screenHeight;

                LayerData layer_0;
                layer_0 = new LayerData();

                LayerData layer_1;
                layer_1 = new LayerData();

                LayerData layer_2;
                layer_2 = new LayerData();

                // Layer 0 starts at sh × 0.25 / 1.3 and ends at start × 2.3 × 1.3, which is sh ×
                // 0.575. For sh = 1000 that is about 192 to 575.
                layer_0.startScale = sh * 0.25f / 1.3f;
                layer_0.endScale = layer_0.startScale * 2.3f * 1.3f;
                layer_0.rotationOffset = 90;
                layer_0.opacity = Common.CurveDeserealize("0:0:11.39608:11.39608;0.1525901:0.7435187:1.554898:1.554898;0.2505952:0.7435187:-1.692352:-1.692352;0.6:0:-1.553:-1.553");

                // Layers 1 and 2 grow 2.2× and 2× and turn 60° and 30° over the lifetime, against
                // 90° for layer 0.
                layer_1.startScale = sh * 0.19f;
                layer_1.endScale = layer_1.startScale * 2.2f;
                layer_1.rotationOffset = 60;
                layer_1.opacity = Common.CurveDeserealize("0:0:8.587756:8.587756;0.1635831:1.740187:-4.854598:-4.854598;0.2724748:0.9797009:-1.38423:-1.38423;0.775:0:-1.891155:-1.891155");

                layer_2.startScale = sh * 0.16f;
                layer_2.endScale = layer_2.startScale * 2f;
                layer_2.rotationOffset = 30;
                layer_2.opacity = Common.CurveDeserealize("0:0.006101131:11.39608:11.39608;0.26:2:0.09334017:0.09334017;0.5414101:0.9146805:-3.04647:-3.04647;1:0.006101131:-1.553:-1.553");

                layersData = new LayerData[] { layer_0, layer_1, layer_2 };
                alphaOverload = new bool[layersData.Length];

            }
        }

        public override void Update()
        {
            base.Update();
            progress += Time.deltaTime;

            // The lifetime is one second, so norm equals progress.
            float total = 1f;
            float norm = progress / total;

            if (norm >= 1f)
            {
                // Removes itself once the burst is over.
                Remove();
                return;
            }

            for (int i = 0; i < layers.Length; ++i)
            {
                var layer = layers[i];
                var layerData = layersData[i];

                layer.rotationAngle = layerData.startRotation + layerData.rotationOffset * norm;

                // This uses progress, which equals norm because total is 1. For layer 1 with sh =
                // 1000 (190 to 418), progress 0.5 gives 304.
                var scale = layerData.startScale + (layerData.endScale - layerData.startScale) * progress;
                layer.scale = new Vector2(scale, scale);

                var opacity = layerData.opacity.Evaluate(norm);

                // Curve values above 1 are drawn with overlay tint at alpha opacity - 1; for
                // example, 1.3 becomes overlay at 0.3. The tint mode changes only when the layer
                // crosses 1, tracked by alphaOverload.
                if (opacity > 1)
                {
                    if(!alphaOverload[i])
                    {
                        alphaOverload[i] = true;
                        layer.Render_Tint(RMode_TintColor.overlay);
                    }

                    layer.color = new Color(1, 1, 1, opacity - 1);
                    
                }
                else
                {
                    if (alphaOverload[i])
                    {
                        alphaOverload[i] = false;
                        layer.Render_Tint(RMode_TintColor.multiplay);
                    }

                    layer.color = new Color(1, 1, 1, opacity);
                }
            }
        }


        /// <summary>
        /// Only the mesh is released; layersData stays for the next Prepare.
        /// </summary>
        public static void Release()
        {
            Resources.UnloadAsset(mesh_1);
        }
    }
}
