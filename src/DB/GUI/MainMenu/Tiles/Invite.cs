/*
 * Tile with a share icon and a title. A tap writes the "sharePicture" resource to the persistent
 * data path as a PNG and reports its path. It then builds an Android ACTION_SEND intent of type
 * text/plain with a localized subject and text followed by a store link. The intent is wrapped in
 * a chooser with a localized title and started from Unity's current activity. These
 * AndroidJavaClass calls only work in an Android player.
 */
using LanteTra.UI;
using UnityEngine;
using System.IO;
namespace DB.GUI.MainMenu.Tiles{
	public class Invite:Tile{
		public Invite ():base(TileSize.small){
			back.SetSprite( atlas["tile.back.share"], SpriteSetMode.textureOnly );
			var titleHolder = new TexturedRect()
				.Style ("width:100%;height:0.0697sh;bottom:0px;color:#000c;")
				.AppendTo( back );
			var titleLabel = new Label (new ScreenHeight (0.046f), TextAlign.center, TextVAlign.top)
				.SetText (LanteTra.Localization.GetString ("mainMenu.invite.tile.title"))
				.Style ("width:100%;top:0.005sh;")
				.AppendTo (titleHolder);

			var icon = new TexturedRect().SetSprite( atlas["icon.share"], SpriteSetMode.textureAndSize )
				.Style("center:0.006sh;middle:-0.028sh;")
				.AppendTo( back );			

			onTap += Share;
		}

		private void Share (Element pSender, LanteTra.UI.Event pEvent){	
			string destination = Path.Combine(Application.persistentDataPath, "shareImage.png");
			if( File.Exists(destination) ) File.Delete( destination );

			Texture2D texture = Resources.Load<Texture2D>("sharePicture");
			// EncodeToPNG needs the loaded texture to be readable.
			byte[] bytes = texture.EncodeToPNG();
			File.WriteAllBytes(destination, bytes);
			LanteTra.Develop.DevTools.Report("URL:file://" + destination, "  ", LanteTra.Develop.ReportLevel.warning );

			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "http://cdn.example/common/invite_picture.png");

			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			// Intent setters return the intent itself, which is why each call is typed as
			// returning an AndroidJavaObject.
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
			intentObject.Call<AndroidJavaObject>("setType", "text/plain");
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), LanteTra.Localization.GetString("mainMenu.invite.subject") );
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), LanteTra.Localization.GetString("mainMenu.invite.text") + "\nhttps://play.google.com/store/apps/details?id=YOUR_APP_PACKAGE_NAME&referrer=utm_source%3Dviral%26utm_medium%3Dinvite" );

			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

			// createChooser lets the user pick the sharing app.
			AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, LanteTra.Localization.GetString("mainMenu.invite.chooserTitle") );
			Debug.LogWarning("Start chooser!");
			currentActivity.Call("startActivity", jChooser);	
		}
	}
}
