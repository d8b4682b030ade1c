/*
 * Passes the title and tap action to ButtonShared with the big round sprite, then sets the label
 * font to 4.5% of screen height and moves it 0.016sh down.
 */
using UnityEngine;
using Action = System.Action;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Controllers
{    
    public class ChooseCarButton : ButtonShared
    {
        public ChooseCarButton(string title, Action tapAction)
            : base(
                title,
                tapAction,
                ButtonShared.TextureSprite.roundBig
            )
        {      
            label.SetFontSize(new Unit(0.045f, SUnit.screenHeight)).Style("top:0.016sh;");
        }
        
    }
}
