/*
 * Builds a large round button whose label shows the localized create text, then an inline silver
 * icon, then the price formatted with group separators using the shared number format. All sizes
 * are in screen-height units.
 */
using System;
using LanteTra;
using LanteTra.UI;
using Color = UnityEngine.Color;

namespace DB.GUI.Garage.Tuning
{
    public class CreateButton : ButtonShared
    {
        public CreateButton(Action tapAction, int price) : base(Localization.GetString("storage.boosters.create"), tapAction, TextureSprite.roundBig)
        {
            label.SetFontSize(new Unit(0.065f, SUnit.screenHeight)).SetEmbedProcess(Helpers.DescIconDrow_65).Style("top:0.013sh;height:0.07sh;");
            label.SetText(string.Format(Helpers.numberFormat, "{1}   <* e:silver.huge;></> {0:N}", price, Localization.GetString("tuning.resources.create.button")), false);
            width = new Unit(0.5f, SUnit.screenHeight);
            height = new Unit(0.11f, SUnit.screenHeight);
        }
    }
}
