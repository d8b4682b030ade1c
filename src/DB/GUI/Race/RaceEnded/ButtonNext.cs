/*
 * Next button for the race-end screens: a big round button with its own height, label size and
 * label offset.
 */
using System;
using LanteTra.UI;

namespace DB.GUI.Race.RaceEnded
{
    public class ButtonNext : ButtonShared
    {
        public ButtonNext(string title, Action tapAction)
            : base(title, tapAction, TextureSprite.roundBig)
        {
            height = 0.105f.sh();
            label.SetFontSize(0.045f.sh()).Style("top:0.023sh;");
        }
    }
}
