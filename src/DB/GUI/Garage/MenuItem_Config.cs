/*
 * Builds the car settings entry. It sets no onActivaton, so a tap opens its hexagonal submenu
 * instead. The only entry with an action pushes a SuspensionTool.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra;
using DB.Environments;
using DB.GUI.Garage;
using Localization = LanteTra.Localization;

using DB.GUI.Garage.Settings;

namespace DB.GUI.Garage
{
	public class MenuItem_Config:MenuItem
	{
		public MenuItem_Config( HexoMenu menu ):base( menu )
		{
			Atlas atlas = Atlas.Get( "hexoMenu" );
			SetIcon( atlas[ "icon.big.config"], 
						Localization.GetString( "menu.car.config.title" ),
						Localization.GetString( "menu.car.config.desc" ));

			SetName( "configIcon" );

			width = new Unit( 0.4934f, SUnit.screenHeight );	

			CreatePin( false, false );



			// Offset 3 places entry 0 at ghostsPositions slot 3, the offset (0, 105%), and the
			// following entries at slots 4 and 5.
			submenuOffset = 3;

			Atlas a = Atlas.Get( "hexoMenu" );

			submenuItems.Add( new SubmenuItem( a[ "icon.small.unknow"], 
						Localization.GetString( "menu.car.configSub.suspension" ), 
						(item)=>
						{
							if ( OwnerGarage.current.garageGUI.allowToolkitChange )
								OwnerGarage.current.garageGUI.PushToolkit( new SuspensionTool() );
						}) );
			// These two default-constructed entries still occupy slots 4 and 5 when the submenu
			// opens.
			submenuItems.Add( new SubmenuItem() );
			submenuItems.Add( new SubmenuItem() );
		}
	}
}
