/*
 * Builds the quests entry of the garage menu. Tapping it pushes a QuestTB toolkit for the current
 * garage, with null and false as the other arguments, when a toolkit change is allowed.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra;

using DB.Environments;
using DB.GUI.Garage;
using DB.GUI;
using DB.GUI.Garage.Quests;
using DB.Events;

namespace DB.GUI.Garage
{
	public class MenuItem_Char_Quests:MenuItem
	{
		public MenuItem_Char_Quests( HexoMenu menu ):base( menu )
		{
			Atlas atlas = Atlas.Get( "hexoMenu" );
			SetIcon( atlas[ "icon.big.task"], 
						Localization.GetString( "menu.char.task.title" ),
						Localization.GetString( "menu.char.task.desc" ));

			SetName( "tuningIcon" );

			width = new Unit( 0.4934f, SUnit.screenHeight );	

			// The pin goes at the right edge with the hexagon on the left, and the pin at the top
			// with the hexagon at the bottom.
			CreatePin( true, true );

			onActivaton = () => 
			{
				if ( OwnerGarage.current.garageGUI.allowToolkitChange )
					OwnerGarage.current.garageGUI.PushToolkit( new QuestTB( OwnerGarage.current, null, false ));
			};
		}
	}
}
