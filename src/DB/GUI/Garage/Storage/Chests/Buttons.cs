/*
 * Four round menu buttons that share one base and the same size, all measured in screen heights,
 * and differ only in sprite colour. The orange button routes embedded tags in its title to a
 * price-icon helper. The advert variant adds a right-side icon that tints black while the button
 * is highlighted and white again when released.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Storage.Chests
{
	public class Button_Orange : ButtonShared
	{
		public Button_Orange(string title, Action tapAction) : base(title, tapAction, ButtonShared.TextureSprite.roundBig_Orange)
		{
			// Any embed tag in the orange title is handed to PriceDrawIcon, so a formatted price
			// string can show an inline icon.
			label.SetFontSize(new Unit(0.058f, SUnit.screenHeight)).SetEmbedProcess(PriceDrawIcon).Style("top:0.0185sh;height:0.1sh;");
			Style("width:0.58sh;height:0.11sh;");
		}

		public void PriceDrawIcon(TextEmbed embed)
		{
			// The drawing is left to the shared helper, called with the fixed argument 2.
			Helpers.DescIconDrow_Base(embed, 2);
		}
	}

	public class Button_Green : ButtonShared
	{
		public Button_Green(string title, Action tapAction) : base(title, tapAction, ButtonShared.TextureSprite.roundBig_Green)
		{
			label.SetFontSize(new Unit(0.058f, SUnit.screenHeight)).Style("top:0.0185sh;height:0.1sh;");
			Style("width:0.58sh;height:0.11sh;");
		}
	}

	public class Button_Blue : ButtonShared
	{
		public Button_Blue(string title, Action tapAction) : base(title, tapAction, ButtonShared.TextureSprite.roundBig_Blue)
		{
			label.SetFontSize(new Unit(0.058f, SUnit.screenHeight)).Style("top:0.0185sh;height:0.1sh;");
			Style("width:0.58sh;height:0.11sh;");
		}
	}

	public class Button_Blue_ADW : ButtonShared
	{
		private TexturedRect iconADW;

		public Button_Blue_ADW(string title, Action tapAction) : base(title, tapAction, ButtonShared.TextureSprite.roundBig_Blue)
		{
			// The label is shifted left by 0.03 screen heights, which balances the icon placed
			// 0.03 from the right edge in CreateAdditionContent.
			label.SetFontSize(new Unit(0.058f, SUnit.screenHeight)).Style("top:0.0185sh;height:0.1sh;left:-0.03sh;");
			Style("width:0.58sh;height:0.11sh;");
		}

		protected override void CreateAdditionContent()
		{
			base.CreateAdditionContent();

			// The icon gets z-index 5 so it draws above the button background, and the field keeps
			// it so the highlight methods can recolour it.
			iconADW = new TexturedRect().SetSprite(Atlas.Get("shared")["adv.video"], SpriteSetMode.textureAndSize).Style("middle:0px;right:0.03sh;z-index:5;").AppendTo(this) as TexturedRect;
		}

		protected override void HiglightOn()
		{
			base.HiglightOn();

			// Stopping the running animation first means a quick off/on sequence settles on the
			// most recent target colour instead of two tweens competing.
			iconADW.StopAnimation().Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
		}

		protected override void HiglightOff()
		{
			base.HiglightOff();

			iconADW.StopAnimation().Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
		}
	}
}
