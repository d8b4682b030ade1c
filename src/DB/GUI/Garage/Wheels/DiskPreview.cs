/*
 * Shows a wheel disk preview card: a background sprite with a centred disk icon and an opened
 * badge in the top right. SetVariant records the wheel id, toggles the badge and, when not smooth,
 * loads the icon named after the id at 65% size. SetDesappearProgress fades the whole card.
 */
using DB.Cars;
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage.Wheels
{

    public class DiskPreview : TexturedRect
    {
        TexturedRect icon;
        TexturedRect icon2;
        TexturedRect opened;
        /// <summary>
        /// Stored by SetTargetOffset and never read in this class.
        /// </summary>
        public int   targetOffset;
        Atlas        atlas;
        /// <summary>
        /// Only SetVariant writes this; the variant property exposes it read-only.
        /// </summary>
        int          _variant;
        public int variant
        {
            get { return _variant; }
        }

        public DiskPreview()
        {
            atlas  = Atlas.Get("wheels");
            opened = new TexturedRect()
                .SetSprite(atlas["sample.opened"], SpriteSetMode.textureAndSize)
                .Style("z-index:8;top:0px;right:0px;")
                .AppendTo(this)
                .Hide() as TexturedRect;
            SetSprite(atlas["sample.back"], SpriteSetMode.textureAndSize);
            icon = new TexturedRect()
                .Style("middle:0px;center:0px;")
                .AppendTo(this) as TexturedRect;
            icon2 = new TexturedRect()
                .Style("middle:0px;center:0px;")
                .AppendTo(this)
                .Hide() as TexturedRect;
        }

        public DiskPreview SetTargetOffset(int offset)
        {
            targetOffset = offset;
            return this;
        }

        public DiskPreview SetVariant(WheelDescription desc, bool smooth = false)
        {
            _variant = desc.id;
            if (desc.opened)
            {
                opened.Show();
            }
            else
            {
                opened.Hide();
            }

            if (smooth)
            {
            }
            else
            {
                // The sprite key is "icon." followed by the id, so variant 12 loads icon.12.
                AtlasSprite sprite = atlas["icon." + _variant];
                sprite.width *= 0.65f;
                sprite.height *= 0.65f;
                icon
                    .SetSprite(sprite, SpriteSetMode.textureAndSize).Show();
                icon2.Hide();
            }

            return this;
        }

        public DiskPreview SetDesappearProgress(float progress)
        {
            // Progress 0 leaves the card opaque and 1 makes it fully transparent; 0.25 gives alpha
            // 0.75.
            color = new Color(1f, 1f, 1f, 1f - progress);
            return this;
        }
    }
}
