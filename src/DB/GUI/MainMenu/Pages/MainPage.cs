/*
 * Lays out the root menu page, with the profile, language, settings, cloud save and invite tiles
 * in the page container and a garage button below the container. The settings tile pushes a
 * Settings page, and the garage button removes the whole menu, which fires its close callback.
 */
using LanteTra;
using LanteTra.UI;
using System;
using DB.GUI.MainMenu.Tiles;
using DB.GUI.MainMenu.Tiles.Settinings;
namespace DB.GUI.MainMenu.Pages{
public class MainPage:Page{
	public class ToGarage:ButtonShared{
		public ToGarage(Action onTap):base( Localization.GetString("mainMenu.toGarage"), onTap, TextureSprite.roundBig_Blue){
			label.SetFontSize( new Unit( 0.05f, SUnit.screenHeight ))
				.Style("top:0.022sh;");
			Style("width:0.50sh;height:0.11sh;");
		}
	}
	#region Constructors
	public MainPage():base(){
		new Profile().Style("top:0px;left:0px;").AppendTo( container );
		new Languages().Style("top:0px;right:0px;").AppendTo( container );

		new Tiles.Settinings.MainTile().Style("bottom:0px;left:0px;").AppendTo( container ).OnTap( OpenSettings );
		new CloudSave().Style("bottom:0px;center:0px;").AppendTo( container );
		new Invite().Style("bottom:0px;right:0px;").AppendTo( container );

		// The button is appended to the page itself rather than to container, so it sits outside
		// the container's fixed area.
		new ToGarage( GoToGarage ).Style("bottom:0.05sh;center:0.36sh;").AppendTo( this );
	}
	#endregion

	#region OnContentTap
	/// <summary>
	/// Removing the menu also removes this page with it.
	/// </summary>
	private void GoToGarage(){ menu.Remove(); }
	private void OpenSettings(Element sender, Event evnt){ menu.PushPage( new Settings() ); }
	#endregion
}}
