/*
 * Draws one tile of the variant switcher: a background, a slot-type icon, a tier badge and an
 * "opened" badge. SetVariant updates the badges from the availability mask of StylingTB.current,
 * so it needs a live styling tool. SetType crossfades between two stacked icons, and
 * SetDesappearProgress fades the whole tile.
 */
using DB.Cars;
using LanteTra.UI;
using UnityEngine;
namespace DB.GUI.Garage.Styling
{
	public class VariantPreview : TexturedRect
	{
		private TexturedRect icon;
		private TexturedRect icon2;
		private TexturedRect opened;
		private TexturedRect tier;
		private Atlas atlas;
		private int _variant;
		public int targetOffset;
		private StylingSlots currentType = StylingSlots._undefined;
		public int variant
		{
			get
			{
				return this._variant;
			}
		}
		public VariantPreview()
		{
			this.atlas = Atlas.Get("styling");
			this.opened = (new TexturedRect().SetSprite(this.atlas["sample.opened"], SpriteSetMode.textureAndSize, 0, 0).Style("z-index:8;top:0px;right:0px;").AppendTo(this).Hide() as TexturedRect);
			// Shrinks the tier sprite to 70% of its atlas size.
			AtlasSprite sprite = this.atlas["tier.0"];
			sprite.width *= 0.7f;
			sprite.height *= 0.7f;
			this.tier = (new TexturedRect().SetSprite(sprite, SpriteSetMode.textureAndSize, 0, 0).Style("z-index:8;bottom:0.003sh;center:0px;").AppendTo(this) as TexturedRect);
			base.SetSprite(this.atlas["itemBack"], SpriteSetMode.textureAndSize, 0, 0);
			// Two icons share one spot so SetType can crossfade between them; the second starts
			// hidden.
			this.icon = (new TexturedRect().Style("middle:0px;center:0px;").AppendTo(this) as TexturedRect);
			this.icon2 = (new TexturedRect().Style("middle:0px;center:0px;").AppendTo(this).Hide() as TexturedRect);
		}
		public VariantPreview SetTargetOffset(int offset)
		{
			this.targetOffset = offset;
			return this;
		}
		public VariantPreview SetVariant(StylingVariantDescription variant)
		{
			this._variant = variant.variantId;
			// Variant 3 tests mask bit 1 << 3 = 8; when set, the "opened" badge shows.
			bool flag = (DB.GUI.Garage.Styling.StylingTB.current.variantsAvailable & 1uL << this._variant) != 0uL;
			if (flag)
			{
				this.opened.Show();
			}
			else
			{
				this.opened.Hide();
			}
			this.tier.SetSprite(this.atlas["tier." + variant.tier], SpriteSetMode.textureOnly, 0, 0);
			return this;
		}
		public VariantPreview SetType(StylingSlots type)
		{
			VariantPreview result;
			// The same type again does nothing, so no fade is started.
			if (this.currentType == type)
			{
				result = this;
			}
			else
			{
				this.currentType = type;
				// The hidden icon gets the new sprite at half size and fades in while the old one
				// fades out, then the two swap roles.
				TexturedRect textureRect = this.icon;
				this.icon = this.icon2;
				AtlasSprite sprite = Atlas.Get("styling")["slot.icon." + (int)type];
				this.icon.SetSprite(sprite, SpriteSetMode.textureOnly, 0, 0);
				this.icon.width = sprite.width * 0.5f;
				this.icon.height = sprite.height * 0.5f;
				this.icon.FadeIn(0.2f, null);
				textureRect.FadeOut(0.2f, null);
				this.icon2 = textureRect;
				result = this;
			}
			return result;
		}
		public VariantPreview SetDesappearProgress(float progress)
		{
			// Alpha is 1 minus progress: 0.25 gives 0.75, and 1 makes the tile fully clear.
			base.color = new Color(1f, 1f, 1f, 1f - progress);
			return this;
		}
	}
}
