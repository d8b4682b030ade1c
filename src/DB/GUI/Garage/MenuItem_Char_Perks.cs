/*
 * Builds the skills entry of the garage menu, which pushes the MenuPerks toolkit when tapped. Its
 * hexagon shows an attention mark while U.Perk.HaveAvailableSkills returns true.
 */
using UnityEngine;
using System;
using LanteTra.UI;
using LanteTra;
using Localization = LanteTra.Localization;
using U = DB.Progress;
using DB.Environments;
using DB.GUI.Garage;
using DB.GUI;
using DB.Events;

namespace DB.GUI.Garage
{
	public class MenuItem_Char_Perks:MenuItem
	{
		public MenuItem_Char_Perks( HexoMenu menu ):base( menu )
		{
			Atlas atlas = Atlas.Get( "hexoMenu" );
			SetIcon( atlas[ "icon.big.skill"], 
						Localization.GetString( "menu.char.skills.title" ),
						Localization.GetString( "menu.char.skills.desc" ));

			SetName( "tuningIcon" );

			width = new Unit( 0.4934f, SUnit.screenHeight );	

			CreatePin( true, false );

			onActivaton = () => 
			{
				if ( OwnerGarage.current.garageGUI.allowToolkitChange )
					OwnerGarage.current.garageGUI.PushToolkit( new Perks.MenuPerks( OwnerGarage.current ) );
			};

			// The constructor can only turn the mark on. Prepare turns it on or off, so the mark
			// follows later changes.
			if ( U.Perk.HaveAvailableSkills() )
				mainIcon.ShowAttention();
		}

		/// <summary>
		/// Re-evaluates the skill check each time it runs and clears the mark when the check is
		/// false.
		/// </summary>
		public override void Prepare()
		{
			base.Prepare();

			if ( U.Perk.HaveAvailableSkills() )
				mainIcon.ShowAttention();
			else
				mainIcon.HideAttention();
		}

		public override void Remove()
		{
			base.Remove();
		}
	}
}
