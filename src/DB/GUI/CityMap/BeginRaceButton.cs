/*
 * Two start-race buttons built on the shared round blue style with the same size and placement.
 * One is disabled at construction; the other adds a fuel icon and fuel count and tints both when
 * highlighted.
 */
using LanteTra.UI;
using System;
using UnityEngine;

namespace DB.GUI.CityMap
{
	public class BeginRaceUnavailable : ButtonShared
	{
		public BeginRaceUnavailable(string title, int fuelCount, Action tapAction)
			: base(title, tapAction, TextureSprite.roundBig_Blue)
		{
			this.label.SetFontSize(new Unit(0.055f, SUnit.screenHeight)).Style("top:0.017sh;width:0.36sh;");
			this.style = "width:0.46sh;height:0.11sh;bottom:0.013sh;right:0.09sh;z-index:20;";
			this.Disable(true);
		}
	}

	public class BeginRaceButton : ButtonShared
	{
		TexturedRect fuelIcon;
		Label fuelLabel;

		public BeginRaceButton(string title, int fuelCount, Action tapAction)
			: base(title, tapAction, TextureSprite.roundBig_Blue)
		{
			this.label.SetFontSize(new Unit(0.055f, SUnit.screenHeight)).Style("top:0.017sh;width:0.36sh;");
			this.style = "width:0.46sh;height:0.11sh;bottom:0.013sh;right:0.09sh;z-index:20;";
			// fuelLabel must already exist here, so CreateAdditionContent has to have run during
			// the base constructor.
			this.fuelLabel.SetText(fuelCount.ToString());
		}

		protected override void CreateAdditionContent()
		{
			// The icon and label are children of the button with z-index 5, placed near its right
			// edge.
			this.fuelIcon = new TexturedRect()
				.SetSprite(Atlas.Get("shared")["icon.fuel.32"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("right:0.0815sh;top:0.0328sh;z-index:5;")
				.AppendTo(this) as TexturedRect;

			this.fuelLabel = new Label(new Unit(0.06f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
				.SDF_SetThreshold(0.05f, 0.5f)
				.Style("width:0.05sh;right:0.012sh;top:0.0145sh;z-index:5;")
				.AppendTo(this) as Label;
		}

		protected override void HiglightOn()
		{
			base.HiglightOn();
			// Stopping the running tint first lets quick highlight toggles switch colour at once;
			// both turn black in 0.07 s and back to white on release.
			this.fuelIcon.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
			this.fuelLabel.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
		}
		protected override void HiglightOff()
		{
			base.HiglightOff();
			this.fuelIcon.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
			this.fuelLabel.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
		}
	}
}
