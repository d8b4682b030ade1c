/*
 * Draws a large booster tile with several layers: a slot background, a tier-colored border, a
 * tinted blot, a booster icon fetched from the "icon_big" bundle, and an optional "x<count>"
 * label. SetScale resizes the tile and blot from the slot sprite's native size. It also stores the
 * factor later used to size the count label and the icon, so it should run before SetCount and
 * SetBooster. A count of zero removes the label and greys the tile out; any other count shows the
 * label and restores full color.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI
{
	public class BoosterBig : TexturedRect
	{
		Atlas boostersAtlas;

		Boosters.Booster booster;

		Border border;
		Element glow;
		TexturedRect blot;
		TexturedRect icon;

		Unit baseSize;
		/// <summary>
		/// Multiplier set by SetScale. It is read when the count label is first created and again
		/// when the icon texture arrives, so a later scale change does not resize a label that
		/// already exists.
		/// </summary>
		float sceleFactor = 1;

		AtlasSprite blotSprite;

		Label countLabel;

		/// <summary>
		/// Matches the initial full-color look. Enable returns early when asked for the state it
		/// already has, so repeated SetCount calls do not reapply render corrections.
		/// </summary>
		bool enabled = true;

		public BoosterBig()
		{
			boostersAtlas = Atlas.Get("boosters");

			var slot = boostersAtlas["slot.big.back"];
			baseSize = slot.width;

			SetSprite(slot);

			border = new Border(new Unit(0.0157f, SUnit.screenHeight))
			.Style("width:100%;height:100%;pixel-correction:-0.003#sh")
			.SetOuter(true)
			.AppendTo(this) as Border;

			blotSprite = boostersAtlas["blot"];
			blot = new TexturedRect()
			.SetSprite(blotSprite)
			.Style("center:0px;middle:0px;z-index:2;")
			.AppendTo(this) as TexturedRect;

			icon = new TexturedRect()
			.Style("center:0px;middle:0px;z-index:5;")
			.AppendTo(this) as TexturedRect;

			glow = new Border(new Unit(0.0315f, SUnit.screenHeight))
			.SetSprite(boostersAtlas["slot.glow"], new Unit(24))
			.Style("width:100%;height:100%;pixel-correction:-0.02#sh;z-index:-2;")
			.Hide()
			.SetOuter(true)
			.AppendTo(this) as Border;
		}

		public BoosterBig SetScale(float scale)
		{
			var d = baseSize * scale;
			width = d;
			height = d;

			blot.width = blotSprite.width * scale;
			blot.height = blotSprite.height * scale;

			sceleFactor = scale;

			return this;
		}

		public BoosterBig SetCount(int count)
		{
			if (count == 0)
			{
				if (countLabel != null) { countLabel.Remove(); countLabel = null; }
				Enable(false);
			}
			else
			{
				if (countLabel == null)
				{
					// The label's font, size and right inset are fixed here from the current
					// scale. For example, at scale 2 the label is 0.18sh wide and 0.12sh tall.
					// Later counts only change its text.
					countLabel = new Label(new Unit(0.05f * sceleFactor, SUnit.screenHeight), TextAlign.right, TextVAlign.top)
						.SetText("x" + count.ToString())
						.SDF_Effect_Stroke(Color.black, 0.5f, 0.4f)
						.Style("bottom:0sh;z-index:20;")
						.AppendTo(this) as Label;

					countLabel.width = new Unit(0.09f * sceleFactor, SUnit.screenHeight);
					countLabel.height = new Unit(0.06f * sceleFactor, SUnit.screenHeight);
					countLabel.right = new Unit(0.005f * sceleFactor, SUnit.screenHeight);
				}
				else
				{
					countLabel.SetText("x" + count.ToString());
				}

				Enable(true);
			}

			return this;
		}

		void Enable(bool enabled)
		{
			if (this.enabled == enabled) return;
			this.enabled = enabled;

			// Disabling greys the blot, the icon and the tile by forcing saturation to 0. Enabling
			// switches the same three to the disabled correction mode rather than resetting
			// saturation.
			if (!this.enabled)
			{
				blot.Render_Correction(RMode_Correction.saturation).saturation = 0;
				icon.Render_Correction(RMode_Correction.saturation).saturation = 0;
				Render_Correction(RMode_Correction.saturation).saturation = 0;
			}
			else
			{
				blot.Render_Correction(RMode_Correction.disabled);
				icon.Render_Correction(RMode_Correction.disabled);
				Render_Correction(RMode_Correction.disabled);
			}
		}

		public BoosterBig SetBooster(Boosters.Booster booster)
		{
			this.booster = booster;

			// A null booster maps to tier none, which no case handles. The border sprite and blot
			// tint therefore keep their previous values, and the icon below is also left
			// unchanged.
			switch (booster != null ? booster.tier : Cards.CardsTier.none)
			{
				case Cards.CardsTier.normal:
					border.SetSprite(boostersAtlas["border.blue"], new Unit(12));
					blot.VertexPaint(Boosters.Booster.blotColor_normal);
					break;

				case Cards.CardsTier.special:
					border.SetSprite(boostersAtlas["border.orange"], new Unit(12));
					blot.VertexPaint(Boosters.Booster.blotColor_special);
					break;

				case Cards.CardsTier.legendary:
					border.SetSprite(boostersAtlas["border.purple"], new Unit(12));
					blot.VertexPaint(Boosters.Booster.blotColor_legendary);
					break;
			}

			if (booster != null)
			{
				// Runs once the bundle is available. Size is the texture's pixel size divided by
				// 760, times the current scale, in screen-height units; for example, a 380-pixel
				// texture at scale 1 becomes 0.5sh.
				BundleManager.GetBundle("icon_big", (bundle) =>
				{
					Texture _icon = bundle.GetObject<Texture>("booster_" + (int)booster.id);
					icon.width = new Unit((float)_icon.width / 760f * sceleFactor, SUnit.screenHeight);
					icon.height = new Unit((float)_icon.height / 760f * sceleFactor, SUnit.screenHeight);
					icon.SetTexture(_icon);
				});
			}

			return this;
		}
	}
}
