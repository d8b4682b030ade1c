/*
 * Builds the statistics entry of the garage menu. Tapping it pushes a MenuStatistic toolkit for
 * the current garage when the garage GUI allows a toolkit change.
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
	public class MenuItem_Char_Stat:MenuItem
	{
		public MenuItem_Char_Stat( HexoMenu menu ):base( menu )
		{
			Atlas atlas = Atlas.Get( "hexoMenu" );
			SetIcon( atlas[ "icon.big.statistic"], 
						Localization.GetString( "menu.char.statistic.title" ),
						Localization.GetString( "menu.char.statistic.desc" ));

			SetName( "tuningIcon" );

			width = new Unit( 0.4934f, SUnit.screenHeight );	

			// The pin goes at the left edge and the bottom, and the hexagon sits at the right and
			// top.
			CreatePin( false, false );

			onActivaton = () => 
			{
				if ( OwnerGarage.current.garageGUI.allowToolkitChange )
					OwnerGarage.current.garageGUI.PushToolkit( new MenuStatistic( OwnerGarage.current ) );
			};
		}
	}
}
