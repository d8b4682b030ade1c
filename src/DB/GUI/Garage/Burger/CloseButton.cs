/*
 * A large round burger-menu button, labelled with the quit text, that saves game progress at once
 * and then closes the application when tapped.
 */
namespace DB.GUI.Garage.Burger
{
	using System;
	using UnityEngine;
	using DB.PremiumShop;
	using LanteTra;
	using LanteTra.UI;

	public class CloseButton : ButtonShared
	{
		public CloseButton() : base(String.Empty, TapAction, ButtonShared.TextureSprite.roundBig)
		{
			SetLabelText(Localization.GetString("garage.burger.quit"));
			style = "width:0.3618sh;height:0.1052sh;";
			label.SetFontSize(new LanteTra.UI.Unit(0.05f,SUnit.screenHeight)).style = "top:0.017sh;";

		}

		static void TapAction()
		{
			DB.Progress.GameProgress.ImmediatelySave();
			LanteTra.Application.Close();
		}
	}
}
