/*
 * Shows a full-screen loading overlay for the showroom. A black rect at z-index 300 holds a
 * picture loaded from Resources, a localized status label and six hexagon sprites that move out
 * and back one after another. The constructor builds everything and appends the overlay to the
 * root. Update advances one shared progress value that drives each hexagon's offset along its own
 * direction, and it also ticks RotationController. Remove unloads the loaded picture texture.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using LanteTra;

/**
 * This namespace contains graphical user interface classes of the showroom.
 */
namespace DB.GUI {
	public class ShowroomPreloader : TexturedRect
	{
        public static bool ready;

        private TexturedRect[] hexogones;
        private Vector2[] hexoOffset;
        private Vector2[] direction;
        private Label status;

        private Texture pictureTexture;

        private float progress;

        public ShowroomPreloader() {
            Style("width:100%;height:100%;color:#000000;z-index:300;").AppendToRoot();

            // The picture spans the full screen width, with its height set to 0.25666666 of that
            // width; for example, a 1920 px wide screen gives a height of 492.8 px.
            Element picture = new TexturedRect()
                .SetTexture(pictureTexture = Resources.Load("texture/LoaderSalon") as Texture)
                .Style("top:0.1sh;center:0px;width:" + Screen.width + "px;height:" + (Screen.width * 0.25666666f) + "px;")
                .AppendTo(this);
            Element hexoHolder = new Rect()
                .Style("width:0.223sh;height:0.1644sh;center:0.02sh;bottom:0.02sh;color:#333;")
                .AppendTo(this);
            // The offsets are in thousandths of screen height, because Update applies them as
            // SUnit.screenHeight units. Index i pairs each offset with a direction and a color.
            hexogones = new TexturedRect[6];
            hexoOffset = new Vector2[] {
                new Vector2(-53.9f / 1000, -28.9f / 1000),
                new Vector2(-21.0f / 1000, -28.9f / 1000),
                new Vector2(12.0f / 1000, -28.9f / 1000),
                new Vector2(28.63f / 1000, 0 / 1000),
                new Vector2(-5.2f / 1000, 0 / 1000),
                new Vector2(-38.1f / 1000, 0 / 1000)
            };
            // The diagonals are normalized, so every hexagon travels the same distance as the
            // vertical ones.
            direction = new Vector2[] {
                new Vector2(-1, -1).normalized,
                new Vector2(0, -1),
                new Vector2(1, -1).normalized,
                new Vector2(1, 1).normalized,
                new Vector2(0, 1),
                new Vector2(-1, 1).normalized,
            };

            Color[] colors = new Color[]{
                new Color(1f, 1f, 1f),
                new Color(0.7f, 0.75f, 1f),
                new Color(0.85f, 0.8f, 1f),
                new Color(0.8f, 0.8f, 1f),
                new Color(0.9f, 0.9f, 1f),
                new Color(0.8f, 0.9f, 1f),
            };
            for (int i = 0; i < 6; i++) {
                TexturedRect hexo = new TexturedRect()
                    .SetSprite(Atlas.Get("shared")["preloader.hexgon"])
                    .Style("center:0px;middle:0.0sh;")
                    .AppendTo(hexoHolder) as TexturedRect;
                hexo.color = colors[i];
                hexogones[i] = hexo;
            }

            status = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText(Localization.GetString("preloader.loading"))
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.09f, 0.5f)
                .Style("width:0.8sh;height:0.1sh;center:0px;bottom:0.2sh;")
                .AppendTo(this) as Label;
        }

        public override void Update() {
            base.Update();

            RotationController.Update();

            // Progress grows by 3 per second and wraps once it passes pi + 5*0.5 ≈ 5.64, so one
            // cycle lasts about 1.88 s.
            progress += Time.deltaTime * 3;
            float delay = 0.5f;
            if (progress > 3.14 + 5 * delay)
                progress = 0;

            for (int i = 0; i < 6; i++) {
                var hexo = hexogones[i];
                var offset = hexoOffset[i];
                // Hexagon i lags by i*0.5, and cur is clamped to [0, pi], so sin(cur) rises from 0
                // to 1 and back once per cycle. The last hexagon runs from 2.5 to 5.64 and
                // finishes just as progress wraps.
                float cur = progress - i * delay;
                if (cur < 0)
                    cur = 0;
                if (cur > Mathf.PI)
                    cur = Mathf.PI;
                // The peak displacement is 0.030/0.912 ≈ 0.033 screen heights along the hexagon's
                // direction.
                var d = direction[i] * (0.030f / 0.912f) * Mathf.Sin(cur);
                hexo.center = new Unit(offset.x + d.x, SUnit.screenHeight);
                hexo.middle = new Unit(offset.y + d.y, SUnit.screenHeight);
            }
        }

        public override void Remove() {
            base.Remove();
            // The texture is loaded in the constructor and released here, after the base removal.
            Resources.UnloadAsset(pictureTexture);
        }
    }
}
