/*
 * Round shared button sized 0.4 by 0.1276 screen heights, with its label placed 0.03sh down and a
 * 0.05sh font.
 */
using LanteTra.UI;

namespace DB.GUI.Garage
{
    public class SevisionSelectorButton : ButtonShared
    {
        public SevisionSelectorButton(string title, System.Action action) : base(title, action, TextureSprite.roundBig)
        {
            this.height = new Unit(0.1276f, SUnit.screenHeight);
            this.width = new Unit(0.4f, SUnit.screenHeight);
            label.Style("width:100%;top:0.03sh;");
            label.SetFontSize(new Unit(0.05f, SUnit.screenHeight));
		}
    }
}
