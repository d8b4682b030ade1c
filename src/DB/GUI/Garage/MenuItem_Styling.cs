/*
 * Builds the styling entry, whose submenu holds wheels, body style and painting. Each pushes its
 * own toolkit when a change is allowed. The body style entry is disabled when the selected car's
 * prefab offers no styling slot with a real choice.
 */
using UnityEngine;
using LanteTra.UI;
using LanteTra;
using DB.Environments;
using DB.GUI.Garage;
using Localization = LanteTra.Localization;

using DB.GUI.Garage.Painting;
using DB.GUI.Garage.Wheels;
using DB.GUI.Garage.Styling;

namespace DB.GUI.Garage
{
	public class MenuItem_Styling:MenuItem
	{
		public MenuItem_Styling( HexoMenu menu ):base( menu )
		{
			Atlas atlas = Atlas.Get( "hexoMenu" );
			SetIcon( atlas[ "icon.big.styling"], 
						Localization.GetString( "menu.car.styling.title" ),
						Localization.GetString( "menu.car.styling.desc" ));

			SetName( "stylingIcon" );

			width = new Unit( 0.4934f, SUnit.screenHeight );	

			CreatePin( false, true );

			Atlas a = Atlas.Get( "hexoMenu" );

			// With three entries, offset 4 gives slots 4, 5 and (4 + 2) % 6 = 0, so wheels, body
			// style and painting sit at those slots.
			submenuOffset = 4;
			SubmenuItem w = new SubmenuItem( a[ "icon.small.wheels"], 
						Localization.GetString( "menu.car.stylingSub.wheels" ),
						(item)=>
						{
							if ( OwnerGarage.current.garageGUI.allowToolkitChange )
								OwnerGarage.current.garageGUI.PushToolkit( new WheelTB() );
						});
			submenuItems.Add( w);
			SubmenuItem s = new SubmenuItem( a[ "icon.small.bodystyle"], 
						Localization.GetString( "menu.car.stylingSub.bodystyle" ),
						(item)=>
						{
							if ( OwnerGarage.current.garageGUI.allowToolkitChange )
								OwnerGarage.current.garageGUI.PushToolkit( new StylingTB() );
						});
			submenuItems.Add( s );
			SubmenuItem p = new SubmenuItem( a[ "icon.small.painting"], 
						Localization.GetString( "menu.car.stylingSub.painting" ),
						(item)=>
						{
							if ( OwnerGarage.current.garageGUI.allowToolkitChange )
								OwnerGarage.current.garageGUI.PushToolkit( new PaintingTB() );
						});
			submenuItems.Add( p );

// Проверка на заблокированность стайлинга
			int c = 0;
			DB.Cars.Car car = DB.Cars.Car.selected;
			// Walks styling slots 0 to 7 of the selected car's prefab. Null slots are skipped, and
			// a slot counts only if it holds two or more variants.
			for ( int i = 0; i < 8; ++i )
			{
				DB.Cars.StylingVariantDescription[] rvs = car.prefab.stylingVariant[ i ];
				if ( rvs == null )
					continue;
				if ( rvs.Length > 1 )
					++c;
			}
			// c stays 0 when, for example, all eight slots are null or hold a single variant each.
			// Only then is the body style entry disabled.
			if ( c == 0 )
			{
				s.Disable();
			}
		}
	}
}
