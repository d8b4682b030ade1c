/*
 * Shows a full-screen loading overlay with a background picture chosen by loader type, an optional
 * random advice line, a status line and a looping animation of six tinted hexagons. The
 * constructor builds the element tree under the UI root and stores the instance in the static
 * current field. The Update override moves the hexagons. Remove fades everything out, clears
 * current at once, and tears the element down after a half-second timer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI
{
    public class Preloader : LanteTra.UI.TexturedRect
    {

        public static bool ready;

        /// <summary>
        /// All three arrays are indexed together: hexagon i uses hexoOffset[i] and direction[i].
        /// </summary>
        private LanteTra.UI.TexturedRect[] hexogones;
        private LanteTra.UI.TexturedRect pictureHolder;
        private LanteTra.UI.Label adviceLabel;

        /// <summary>
        /// Rest positions in screen-height units, relative to the icon panel; the first three share
        /// one row and the last three another.
        /// </summary>
        private Vector2[] hexoOffset;
        /// <summary>
        /// Each hexagon's outward direction; the diagonal vectors are normalized, so every hexagon
        /// travels the same distance from its rest position.
        /// </summary>
        private Vector2[] direction;

        private LanteTra.UI.Label status;

        /// <summary>
        /// Refers to the most recently constructed preloader; Remove clears it only while it still
        /// points to this instance, so an older preloader's removal does not clear a newer one.
        /// </summary>
        public static Preloader current;
        /// <summary>
        /// Kept so the loaded background texture can be unloaded once the element itself has been
        /// removed.
        /// </summary>
        Texture pictureTexture;

        public Preloader(PreloaderType type)
        {
            Style("width:100%;height:100%;color:#000000;z-index:250;").AppendToRoot();
            switch (type)
            {
                case PreloaderType.game:
                    // The picture height is 0.25666666 of the screen width, so a 1200 px wide
                    // screen gives a picture about 308 px tall.
                    pictureHolder = new LanteTra.UI.TexturedRect().SetTexture(pictureTexture = Resources.Load("texture/LoaderBG") as Texture).Style("top:0.1sh;center:0px;width:" + Screen.width + "px;height:" + Screen.width * 0.25666666f + "px;").AppendTo(this) as LanteTra.UI.TexturedRect;
                    break;
                case PreloaderType.race:
                    pictureHolder = new LanteTra.UI.TexturedRect().SetTexture(pictureTexture = Resources.Load("texture/LoaderMap") as Texture).Style("top:0.1sh;center:0px;width:" + Screen.width + "px;height:" + Screen.width * 0.25666666f + "px;").AppendTo(this) as LanteTra.UI.TexturedRect;
                    // Random.Range with integer bounds excludes the upper bound, so the advice key
                    // is one of advice.0 to advice.14.
                    adviceLabel = new LanteTra.UI.Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.middle).SetText(LanteTra.Localization.GetString("advice.title") + "\n" + LanteTra.Localization.GetString("advice." + UnityEngine.Random.Range(0, 15)), false).Style("width:95%;height:0.1sh;bottom:0.25sh;center:0px;").AppendTo(this) as LanteTra.UI.Label;
                    break;
            }
            // Dark panel that parents the hexagons; the center and middle offsets set in Update
            // are relative to it.
            var iconbcg = new LanteTra.UI.Rect().Style("width:0.223sh;height:0.1644sh;center:0.02sh;bottom:0.02sh;color:#333;").AppendTo(this);

            hexogones = new TexturedRect[6];

            hexoOffset = new Vector2[]{
                new Vector2(-0.0539f,-0.0289f),
                new Vector2(-0.021f,-0.0289f),
                new Vector2(0.012f,-0.0289f),
                new Vector2(0.02863f,0),
                new Vector2(-0.0052f,0),
                new Vector2(-0.0381f,0),
            };

            direction = new Vector2[]{
                new Vector2(-1,-1).normalized,
                new Vector2(0,-1),
                new Vector2(1,-1).normalized,
                new Vector2(1,1).normalized,
                new Vector2(0,1),
                new Vector2(-1,1).normalized,
            };

            Color[] cs = new Color[]{
                new Color(1,1,1),
                new Color(0.7f,0.75f,1),
                new Color(0.85f,0.8f,1),
                new Color(0.8f,0.8f,1),
                new Color(0.9f,0.9f,1),
                new Color(0.8f,0.9f,1),
            };

            for (int i = 0; i < 6; i++)
            {
                // Every hexagon starts centered in the panel, and Update overrides its center and
                // middle on each call.
                TexturedRect rect = new TexturedRect().SetSprite(LanteTra.UI.Atlas.Get("shared")["preloader.hexgon"], SpriteSetMode.textureAndSize)
                .Style("center:0px;middle:0.0sh;").AppendTo(iconbcg) as TexturedRect;

                rect.color = cs[i];

                hexogones[i] = rect;
            }

            status = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(String.Empty, false).SetLineHeight(1f).SDF_SetThreshold(0.09f, 0.5f).Style("width:0.8sh;height:0.1sh;center:0px;bottom:0.2sh;").AppendTo(this) as Label;

            current = this;
        }

        public void SetStatusText(string text)
        {
            status.SetText(text, false);
        }

        /// <summary>
        /// Appends an arbitrary extra element onto the overlay.
        /// </summary>
        public void SetObject(Element additionElement)
        {
            this.Append(additionElement);
        }

        float progress;
        public override void Update()
        {
            base.Update();

            RotationController.Update();

            // Progress advances 3 units per second, and each hexagon starts its half-sine swing
            // 0.5 units after the previous one.
            progress += Time.deltaTime * 3;

            float time = 0.5f;

            // The cycle resets once the last hexagon, which starts at 5 × 0.5 = 2.5, has finished
            // its π-long swing, i.e. after about 5.64 units or roughly 1.88 s.
            if (progress > 3.14 + 5 * time)
            {
                progress = 0;
            }

            for (int i = 0; i < 6; i++)
            {
                var h = hexogones[i];
                var ho = hexoOffset[i];

                // Example at progress 1.0: hexagon 0 has p = 1 (sin ≈ 0.84, mostly out), hexagon 1
                // has p = 0.5 (sin ≈ 0.48), and hexagons 2 to 5 are clamped to 0 and sit at rest.
                float p = progress - i * time;

                if (p < 0)
                {
                    p = 0;
                }

                // Clamping to π holds a finished hexagon at sin(π) = 0, back at its rest position,
                // until the cycle resets.
                if (p > (float)System.Math.PI)
                {
                    p = (float)System.Math.PI;
                }

                Vector2 direc = direction[i] * 0.032894738f * Mathf.Sin(p);

                h.center = new Unit(ho.x + direc.x, SUnit.screenHeight);
                h.middle = new Unit(ho.y + direc.y, SUnit.screenHeight);

            }
        }

        public override void Remove()
        {
            // Children fade over 0.4 s and the overlay over 0.5 s; the real removal waits on a 0.5
            // s timer so that the fade can play first.
            for (int i = 0; i < 6; i++)
            {
                hexogones[i].FadeOut(0.4f);
            }
            status.FadeOut(0.4f);
            pictureHolder.FadeOut(0.4f);
            FadeOut(0.5f);

            if (adviceLabel != null)
            {
                adviceLabel.FadeOut(0.4f);
            }

            new LanteTra.Timer(0.5f, () =>
            {
                // If the element was already removed during the delay, the callback returns before
                // unloading the texture as well.
                if (removed)
                {
                    UnityEngine.Debug.LogWarning("preloader removing error. Already removed;");
                    return;
                }

                base.Remove();
                // The texture is unloaded only after base.Remove, once it is no longer on screen.
                Resources.UnloadAsset(pictureTexture);

            }, "Preloader.Remove");

            // Cleared immediately rather than in the timer, so during the fade current no longer
            // reports this preloader.
            if (current == this)
            {
                current = null;
            }
        }

    }
}
