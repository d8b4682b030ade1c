/*
 * Builds the tuning entry, which pushes a MenuTuningTree opened at 0 for the current garage.
 * Prepare shows an attention mark when the selected car reports available upgrades.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra;

using DB.Environments;
using DB.GUI.Garage;

namespace DB.GUI.Garage
{
	public class MenuItem_Tuning:MenuItem
	{
		public MenuItem_Tuning( HexoMenu menu ):base( menu )
		{
			Atlas atlas = Atlas.Get( "hexoMenu" );
			SetIcon( atlas[ "icon.big.tuning"], 
						Localization.GetString( "menu.car.tuning.title" ),
						Localization.GetString( "menu.car.tuning.desc" ));

			SetName( "tuningIcon" );

			width = new Unit( 0.4934f, SUnit.screenHeight );	

			CreatePin( true, false );

			onActivaton = () => 
			{
				if ( OwnerGarage.current.garageGUI.allowToolkitChange )
					OwnerGarage.current.garageGUI.PushToolkit( new Tuning.MenuTuningTree( OwnerGarage.current, 0 ) );
			};
		}

		public override void Prepare()
		{
			base.Prepare();

			// The value is only compared with 0, so any nonzero result shows the mark. Its
			// individual bits are not read here.
			ulong upgrades = DB.Cars.Car.selected.GetAvailableUpgrades();

			if ( upgrades != 0 )
			{
				mainIcon.ShowAttention();
			}
			else
			{
				mainIcon.HideAttention();
			}
		}
	}
}
