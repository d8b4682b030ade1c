/*
 * Settings page that shows the audio and cash tiles side by side, with a title bar whose back tile
 * returns to the previous page.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;

using DB.GUI.MainMenu.Tiles;
using DB.GUI.MainMenu.Tiles.Settinings;

namespace DB.GUI.MainMenu.Pages
{
	public class Settings:Page
	{
		#region constructor
		public Settings():base(){
			new Audio().Style("top:0px;center:-0.207sh;").AppendTo( container );
			new Cash().Style("top:0px;center:0.207sh;").AppendTo( container );
			new PageTitle( Localization.GetString("mainMenu.settings.tile.title"), this).Style("width:0.835sh;").AppendTo( this );
		}
		#endregion
	}
}
