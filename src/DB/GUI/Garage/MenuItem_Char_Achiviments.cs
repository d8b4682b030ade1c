/*
 * Builds the achievements entry of the garage hexagon menu. Tapping it pushes a MenuAchivements
 * toolkit for the current garage, but only while the garage GUI allows a toolkit change.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra;

using DB.Environments;
using DB.GUI.Garage;
using DB.GUI;
using DB.Events;

namespace DB.GUI.Garage
{
	public class MenuItem_Char_Achiviments:MenuItem
	{
		public MenuItem_Char_Achiviments( HexoMenu menu ):base( menu )
		{
			Atlas atlas = Atlas.Get( "hexoMenu" );
			SetIcon( atlas[ "icon.big.achivements"], 
						Localization.GetString( "menu.char.achivements.title" ),
						Localization.GetString( "menu.char.achivements.desc" ));

			SetName( "tuningIcon" );

			width = new Unit( 0.4934f, SUnit.screenHeight );	

			// left = false anchors the pin at the left edge and the hexagon at the right. up =
			// true puts the pin at the top and the hexagon at the bottom.
			CreatePin( false, true );

			onActivaton = () => 
			{
				if ( OwnerGarage.current.garageGUI.allowToolkitChange )
					OwnerGarage.current.garageGUI.PushToolkit( new MenuAchivements( OwnerGarage.current ) );
			};
		}
	}
}
