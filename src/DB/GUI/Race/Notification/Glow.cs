/*
 * Draws a coloured glow strip behind a notification line. The sprite is green, red or orange by
 * type. A second copy, the flare, sits inside a small holder so it can be stretched on its own.
 * Both start transparent and hidden. Appear shows them, fades them in and out, and widens the
 * flare.
 */
using LanteTra.UI;
using LanteTra;
using UnityEngine;
using Animations = LanteTra.UI.Animations;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.Race.Notification
{
    public class Glow: TexturedRect
    {
        public enum SptiteType
        {
            positive,
            negative,
            bonus
        }

        Element flareHolder;
        TexturedRect flare;

        public Glow(Element parent, SptiteType spriteType, float flareScale = 1f)
        {
            var atlas = _BaseNotification.notificationAtlas;
            // Green is the default, so positive needs no change in the switch.
            var clipAtlasSprite = atlas["title.green.glow"];
            appearColor = Color.white;

            switch (spriteType)
            {
                case SptiteType.positive:
                    break;
                case SptiteType.negative:
                    clipAtlasSprite = atlas["title.red.glow"];
                    break;
                case SptiteType.bonus:
                    clipAtlasSprite = atlas["title.orange.glow"];
                    break;
            }

            // The base size is 1.2236 by 0.1934 screen heights, scaled by flareScale. The bonus
            // glow's 0.85 gives about 1.04 by 0.164.
            ScreenHeight clipWidth = new ScreenHeight(1.2236f * flareScale);
            ScreenHeight clipHeight = new ScreenHeight(0.1934f * flareScale);

            // color #fff0 keeps the strip invisible until Appear animates its colour.
            SetSprite(clipAtlasSprite, SpriteSetMode.textureOnly)
                .Style("center:0px;color:#fff0;")
                .SetOuter(parent.root)
                .AppendTo(parent);

            width = clipWidth;
            height = clipHeight;

            // A 2 px holder centred on the glow acts as the pivot. Scaling it stretches the flare
            // without changing the glow's own size.
            flareHolder = new Rect().Style("center:0px;middle:0px;width:2px;height:2px;")
                .AppendTo(this);
            
            flare = new TexturedRect().SetSprite(clipAtlasSprite, SpriteSetMode.textureOnly)
                .Style("center:0px;middle:0px;width:1.2236sh;height:0.1934sh;color:#fff0;")
                .SetOuter(parent.root)
                .AppendTo(flareHolder) as TexturedRect;

            flare.width = clipWidth;
            flare.height = clipHeight; 
            // The starting stretch, which Appear animates towards (1.85, 0.685): wider and
            // flatter.
            flareHolder.scale = new Vector2(1.1f ,.95f);
            Hide();
        }

        Color appearColor ;

        public void Appear()
        {
            Show();
            float streach = 1f;

            // streach scales every duration. The glow goes to white over 0.3 s and back to
            // transparent over 0.3 s. The flare fades out faster, in 0.15 s.
            Animate(streach * 0.3f, new Animations.Color(appearColor))
                .Animate(streach * 0.3f, new Animations.Color(new Color(1f, 1f, 1f, 0f)));


            flare.Animate(streach * 0.3f, new Animations.Color(appearColor))
                .Animate(streach * 0.15f, new Animations.Color(new Color(1f, 1f, 1f, 0f)));

            flareHolder.Animate(streach * 0.3f, new Animations.Scale(new Vector2(1.85f, .685f)));
        }
    }
}
