/*
 * Small tappable slot showing the booster chosen for a car or a character. A tap opens a
 * BoosterSelectWindow seeded with the current booster and raises onBoosterWindowTogled(true). The
 * window's callback raises it with false and, if the pick differs, stores it and restyles the
 * slot. An empty slot shows the add icon and the normal border. A filled slot shows a tier border,
 * a tinted blot, and an icon fetched from the "icon_small" bundle.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using System;

namespace DB.GUI.CityMap
{
	public class BoosterSlot : TexturedRect
	{
		Atlas boostersAtlas;

		Boosters.Booster booster;

		Border border;
		Element glow;
		TexturedRect blot;
		TexturedRect icon;
		TexturedRect addIcon;

		Boosters.Booster _currentBooster;
		/// <summary>
		/// Read-only from outside; it changes only through the selection window's callback.
		/// </summary>
		public Boosters.Booster currentBooster { get { return _currentBooster; } }

		/// <summary>
		/// Enlarges the slot sprite and also scales the icon size computed in SetBooster.
		/// </summary>
		const float slotScale = 1.2f;
		Boosters.BoosterTarget target;

		Cars.Car car;
		Activty.Activity activity;

		public BoosterSlot(Boosters.BoosterTarget target, Cars.Car car, Activty.Activity activity)
		{
			this.car = car;
			this.activity = activity;

			boostersAtlas = Atlas.Get("boosters");

			var slot = boostersAtlas["slot.small.back"];
			// Only the texture is taken from the sprite; width and height are then set explicitly
			// at 1.2 times the sprite size.
			SetSprite(slot, SpriteSetMode.textureOnly);
			width = slot.width * slotScale;
			height = slot.height * slotScale;

			border = new Border(new Unit(0.0157f, SUnit.screenHeight))
			.Style("width:100%;height:100%;pixel-correction:-0.003#sh")
			.SetOuter(true)
			.AppendTo(this) as Border;

			var blotS = boostersAtlas["blot.small"];
			blot = new TexturedRect()
			.SetSprite(blotS)
			.Style("center:0px;middle:0px;z-index:2;")
			.AppendTo(this)
			.Hide() as TexturedRect;

			icon = new TexturedRect()
			.Style("center:0px;middle:0px;z-index:5;")
			.AppendTo(this) as TexturedRect;

			onTap += TapAction;

			glow = new Border(new Unit(0.0315f, SUnit.screenHeight))
			.SetSprite(boostersAtlas["slot.glow"], new Unit(24))
			.Style("width:100%;height:100%;pixel-correction:-0.02#sh;z-index:-2;")
			.Hide()
			.SetOuter(true)
			.AppendTo(this) as Border;

			// Add btn
			var atlas = Atlas.Get("cityMap");
			addIcon = new TexturedRect()
			.SetSprite(atlas["boosters.add"])
			.Style("center:0px;middle:0px;z-index:10;")
			.AppendTo(this) as TexturedRect;

			border.SetSprite(boostersAtlas["border.normal"], new Unit(12));

			this.target = target;
		}

		public event Action<bool> onBoosterWindowTogled;

		void TapAction(Element sender, LanteTra.UI.Event evnt)
		{
			Helpers.PlayClickSound(SoundActionID.tap_common);
			// The window appends itself to the root, so no reference is kept here.
			new BoosterSelectWindow(BoosterChanged, _currentBooster, target, car, activity);
			if (onBoosterWindowTogled != null) onBoosterWindowTogled(true);
		}

		public event Action<Boosters.Booster> onBoosterChanged;

		void BoosterChanged(Boosters.Booster booster)
		{
			// Fires on every close, by OK or escape, even when the booster is unchanged;
			// onBoosterChanged fires only after the equality check.
			if (onBoosterWindowTogled != null) onBoosterWindowTogled(false);

			if (booster == _currentBooster) return;

			_currentBooster = booster;
			SetBooster(booster);
		}

		void SetBooster(Boosters.Booster booster)
		{
			this.booster = booster;

			// Raised before the visuals update, including when the booster becomes null.
			if (onBoosterChanged != null) onBoosterChanged(booster);

			if (booster == null)
			{
				border.SetSprite(boostersAtlas["border.normal"], new Unit(12));
				blot.Hide();
				icon.Hide();
				addIcon.Show();

				return;
			}

			addIcon.Hide();
			blot.Show();
			icon.Show();

			// Tiers without a case keep the border and blot tint from before.
			switch (booster.tier)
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

			BundleManager.GetBundle("icon_small", (bundle) =>
			{
				Texture _icon = bundle.GetObject<Texture>("booster_" + (int)booster.id);
				// Same sizing as BoosterBig but fixed at slotScale; a 380-pixel texture becomes
				// 0.6 screen heights.
				icon.width = new Unit((float)_icon.width / 760f * slotScale, SUnit.screenHeight);
				icon.height = new Unit((float)_icon.height / 760f * slotScale, SUnit.screenHeight);
				icon.SetTexture(_icon);
			});
		}
	}
}
