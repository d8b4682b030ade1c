/*
 * Builds the large round button that starts a cloud save, using a localized label and fixed
 * screen-height sizing.
 */
using System;
using LanteTra;
using LanteTra.UI;

namespace DB.GUI.Garage.Burger
{
    public class CloudSaveButton : ButtonShared
    {
        /// <summary>
        /// The tap action is passed in by the owner; CloudSaveContent passes its SaveToCLoud
        /// method.
        /// </summary>
        public CloudSaveButton( Action tapAction ) : base( Localization.GetString( "garage.burger.cloud.save" ), tapAction, TextureSprite.roundBig )
        {
            style = "width:0.3618sh;height:0.1052sh;";
            label.SetFontSize( 0.047f.screenHeight() ).style = "top:0.019sh;";
        }
    }
}
