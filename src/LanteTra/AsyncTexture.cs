/*
 * Hands out a texture that is first a shared 4x4 fully transparent white placeholder and later the
 * Texture2D read from an asset bundle. LoadFromAsset splits the path at the first ':' into bundle
 * URL and asset name, for example "ui.unity3d:icon" into "ui.unity3d" and "icon", and requests the
 * bundle; on arrival TextureReady swaps in the real texture and replays it to the callbacks
 * gathered by Using.
 */
using System;
using UnityEngine;
using LanteTra.Net.Request;

namespace LanteTra
{
	/// <summary>
	/// Получает данные текстуры из Asset бандла
	/// </summary>
	public class AsyncTexture
	{
		private static Texture2D placeTransparent;

		static AsyncTexture ()
		{
			placeTransparent = new Texture2D (4, 4, TextureFormat.ARGB32, false);
			Color32[] clear = new Color32[16];
			for (int i = 0; i < 16; i++) {
				clear [i] = new Color32 (255, 255, 255, 0);
			}
			placeTransparent.SetPixels32 (clear);	
			placeTransparent.Apply (false, true);
		}
	
		private AsyncTexture ()
		{
			texture = placeTransparent;
		}
		
		private event Action<Texture2D> onLoadAction;
		private bool loaded = false;
		private Texture2D texture;

		/// <summary>
		/// Before loading finishes, the callback runs now with the placeholder and runs again with
		/// the real texture, since it stays queued until TextureReady clears the list.
		/// </summary>
		public void Using (Action<Texture2D> action)
		{
			if (loaded) {
				action (texture);
			} else {
				action (texture);
				onLoadAction += action;
			}
		}

		private void TextureReady (Texture2D texture)
		{
			loaded = true;
			this.texture = texture;
			if (onLoadAction != null) {
				onLoadAction (this.texture);
				onLoadAction = null;
			}
		}

		
		public static AsyncTexture LoadFromAsset (string path)
		{
			AsyncTexture texture = new AsyncTexture ();
			int sep = path.IndexOf (':');
			if(sep==-1)
			{
				throw new Exception("asset not contain ':' ");
			}
			string url = path.Substring (0, sep);
			string name = path.Substring (sep + 1);
			LanteTra.Net.Request.Asset.Get (url, (AssetBundle asset) => {
					Texture2D readyTexture = asset.LoadAsset<Texture2D> (name);
					if (readyTexture == null) {
						throw new Exception ("Asynchronic texture not found " + name);
					}
					texture.TextureReady (readyTexture);
				});
									
			
			
			return texture;
		}
	}
}
