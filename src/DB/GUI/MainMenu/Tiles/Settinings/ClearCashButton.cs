/*
 * Shows a blue round settings button with a localized label; tapping it opens a ClearNotification
 * asking for confirmation.
 */
using UnityEngine;
using Action = System.Action;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.MainMenu.Tiles.Settinings
{
    public class ClearCashButton : ButtonShared
    {

        /// <summary>
        /// The base gets an empty title, and the localized text is set afterwards. TapAction is
        /// static because a constructor initializer cannot reference instance members.
        /// </summary>
        public ClearCashButton()
            : base(
                string.Empty,
                TapAction,
                ButtonShared.TextureSprite.roundBig_Blue
            )
        {
            SetLabelText(Localization.GetString("garage.burger.cash.clear"));
            style = "width:0.3618sh;height:0.1052sh;";
            label.SetFontSize(new Unit(0.05f,SUnit.screenHeight)).style = "top:0.017sh;";
           
        }

        static void TapAction()
        {
            new ClearNotification();
        }

    }
}
