/*
 * Builds a round buy button with the localized buy label at 0.045 screen heights, sized 0.235 by
 * 0.075 screen heights; the caller supplies the tap action.
 */
using System;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Wheels
{
    public class InstallButton : ButtonShared
    {
        public InstallButton(Action tapAction) : base(string.Empty, tapAction, TextureSprite.roundBig)
        {
            SetLabelText(Localization.GetString("wheels.action.buy"));
            label.SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.008sh;");
            width = new Unit(0.235f, SUnit.screenHeight);
            height = new Unit(0.075f, SUnit.screenHeight);
        }
    }
}
