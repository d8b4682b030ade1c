/*
 * Blue button labelled with the localized logout text, which runs the given action when tapped.
 */
using UnityEngine;

using LanteTra;
using LanteTra.UI;

using System;
namespace DB.GUI.MainMenu.Tiles{
public class LogoutButton:ButtonShared{
	public LogoutButton( Action onTap ):base( Localization.GetString("mainMenu.profile.logout"), onTap, TextureSprite.roundBig_Blue ){
		label.SetFontSize( new Unit( 0.045f, SUnit.screenHeight ) )
			.Style("top:0.0185sh;");
		Style("width:0.35sh;");
	}
}}
