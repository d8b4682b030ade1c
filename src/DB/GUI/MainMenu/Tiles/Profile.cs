/*
 * Wide tile showing the signed-in player's avatar, user name and player ID, plus a logout button.
 * Logout writes a warning report, logs out through ProfileMeneger and prepares an application
 * restart.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using LanteTra.UI;

namespace DB.GUI.MainMenu.Tiles{
	public class Profile:Tile{
		TexturedRect avatar;

		public Profile():base(TileSize.wide){
			back.Style("color:#16171b;");
			AuthResult currentAuth = ProfileMeneger.currentAuthentification;
			ILocalUser localUser = Social_Controller.localUser;

			avatar = new TexturedRect()
				.SetTexture( Social_Controller.localPlayerAvatar ?? Texture2D.whiteTexture )
				.Style("width:0.1710sh;height:0.1710sh;top:0.0092sh;left:0.0092sh;")
				.AppendTo( back ) as TexturedRect;	
			var userName = new Label(
				new ScreenHeight( 0.055f ), TextAlign.left, TextVAlign.top
			).SetText( localUser.userName )
				.Style("width:0.3815sh;height:0.07sh;right:0px;color:#e1e1e1;top:0.01sh;")
				.AppendTo( back ) as Label;	
			var uid = new Label(
				new ScreenHeight( 0.033f ), TextAlign.left, TextVAlign.top
			).SetText( "ID:" + currentAuth.playerID )
				.Style("width:0.3815sh;height:0.07sh;right:0px;color:#bbb;top:0.07sh;")
				.AppendTo( back ) as Label;	
			var logout = new LogoutButton( Logout )
				.Style("bottom:0.01sh;right:0.01sh;")
				.AppendTo( back ) as LogoutButton;
		}
		private void Logout(){
			LanteTra.Develop.DevTools.Report("Logout ","", LanteTra.Develop.ReportLevel.warning);
			ProfileMeneger.Logout();
			LanteTra.Application.PrepareToRestert( ()=>{} );
		}
	}
}
