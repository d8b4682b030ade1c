/*
 * Starts a player profile after authentication and reports progress to a single callback. It sends
 * "status" messages and then a "loaded" message with "success" or "failed". Depending on the
 * authentication method, it migrates an older save, loads progress from disk, and falls back to a
 * cloud save or an empty profile; it also marks listed tester accounts. The callback and the
 * authentication result are kept in static state used by later calls.
 */
using System;
using System.Collections.Generic;
using DB.Progress;
using DB.GUI.Popup;
using IO = System.IO;

namespace DB
{
	public static class ProfileMeneger
	{
		public static string profileDirectory { get; private set; }

		public static AuthResult currentAuthentification { get; private set; }
		private static Action<string, object> messageProcessing;

		public static void ActivateProfile(AuthResult autentification, Action<string, object> messageProcessing)
		{
			ProfileMeneger.messageProcessing = messageProcessing;
			currentAuthentification = autentification;
			// For method none, no directory is set, nothing is loaded and no "loaded" message is
			// sent.
			if(autentification.method != AuthType.none)
			{
				profileDirectory = IO.Path.Combine(UnityEngine.Application.persistentDataPath, autentification.profilePath);
				
				CheckTesterProfile(autentification);
			}
			switch(autentification.method)
			{
				case AuthType.none: break;
				case AuthType.playService:
					CheckLegacyPlayServiceProfile(autentification);
					TryLoadFromDisk(autentification);
					break;
				case AuthType.local:
					TryLoadFromDisk(autentification);
					break;
			}
		}

		private static void TryLoadFromDisk(AuthResult autentification)
		{
			ChangeStatus(LanteTra.Localization.GetString("startWindow.profileLoad"));
			GameProgress.SetTargetProfile(autentification);
			var load = GameProgress.LoadFromDisk();
			switch (load.result)
			{
				case LoadingResult.success:
					ParseProfile(load.progress);
					break;

				case LoadingResult.notFound:
					// A stored "off" flag makes a missing save start an empty profile, and the
					// flag is then removed, so it applies to one missing save only. Otherwise the
					// cloud is tried.
					if(UnityEngine.PlayerPrefs.GetString("system.CloudSave", "on") == "off")
					{
						UnityEngine.PlayerPrefs.DeleteKey("system.CloudSave");
						ParseProfile(new Dictionary<string, object>(10));

					}
					else TryLoadFromCloud(autentification);
					break;
				
				case LoadingResult.error:
					// The popup's callback restores the last save and retries. If loading still
					// reports an error, the popup appears again.
					new SaveCorrupted(()=>
					{
						GameProgress.RestoreLastSave();
						TryLoadFromDisk(autentification);
					});
					break;

				// Any other load result goes to the cloud.
				default:
					TryLoadFromCloud(autentification);
					break;
			}
		}

		private static void TryLoadFromCloud(AuthResult autentification)
		{
			// When cloud saves are allowed, the request runs from a timer, and any result other
			// than success gives an empty profile.
			if(Social_Controller.active.cloudSaveAllow)
			new LanteTra.Timer(1, ()=>
			{
				ChangeStatus(LanteTra.Localization.GetString("startWindow.cloudSaveCheck"));
				GameProgress.LoadFromCloud(res =>
				{				
					switch (res.result)
					{
						case LoadingResult.success:
							ParseProfile(res.progress);
							break;
						default:
							ParseProfile(new Dictionary<string, object>(10));
							break;
					}
				});
			}, "ProfileMeneger.TryLoadFromCloud", false, null);
			else ParseProfile(new Dictionary<string, object>(10));
		}

		public static void Logout()
		{
			// Only method none skips logout; every other method reaches
			// AuthenticationManager.Logout.
			switch(currentAuthentification.method)
			{
				case AuthType.none: return;
				case AuthType.playService: break;
			}
			AuthenticationManager.Logout();
		}

		/// <summary>
		/// Moves a save from the data root into the profile directory. The file is decoded in
		/// memory by XOR with the repeated UTF-8 bytes of the authentication key. It is accepted
		/// only if it is at least 512 bytes long, its JSON starts within the first ten characters,
		/// and it parses to an object with at least two entries. The old file is then renamed, so a
		/// moved file is not processed again; any failed check leaves it in place.
		/// </summary>
		private static void CheckLegacyPlayServiceProfile(AuthResult autentification)
		{
			var legacyPath = IO.Path.Combine(UnityEngine.Application.persistentDataPath, "progress.sav");
			var newPath = IO.Path.Combine(UnityEngine.Application.persistentDataPath, "legacy_save.sav");
			if(IO.File.Exists(legacyPath))
			{
				var utf = new System.Text.UTF8Encoding(false);

				if(utf == null) return;
				
				byte[] keyBytes = null;
				byte[] bytes = null;



				try
				{
					bytes = IO.File.ReadAllBytes(legacyPath);
					keyBytes = utf.GetBytes(autentification.key);
				}
				finally { }

				if(bytes == null) return;

				if(bytes.Length < 512) return;

				if(keyBytes == null) return;
				if(keyBytes.Length == 0) return;

				for (int s = 0; s < bytes.Length; s++)
				{
					var key = keyBytes[s%keyBytes.Length];
					bytes[s] ^= key;
				}

				string buffer = utf.GetString(bytes);

				if(buffer.Length == 0) return;
				if(buffer[0] != '{')
				{
					int offset = buffer.IndexOf('{');
					if(offset < 0 || offset > 10) return;
					else buffer = buffer.Substring(offset);
				}
				
				object root = null;
				Dictionary<string, object> dict = null;
				try
				{
					root = LanteTra.DataProcess.Json.Parse(buffer);
					dict = root as Dictionary<string, object>;
				}
				catch(Exception)
				{
					return;
				}

				if(dict == null) return;

				if(dict.Count < 2) return;

				var nPath = IO.Path.Combine(profileDirectory, "progress.sav");
				if(!IO.Directory.Exists(profileDirectory)) IO.Directory.CreateDirectory(profileDirectory);
				// Copies the file as stored, not the decoded text, overwriting any profile save.
				IO.File.Copy(legacyPath, nPath, true);
				IO.File.Move(legacyPath, newPath);
			}
		}

		private static void ParseProfile(Dictionary<string, object> root)
		{
			try
			{
				// Any exception while parsing is reported as a failed load.
				DB.Progress.GameProgress.Parse(root) ;
				if(messageProcessing != null) messageProcessing("loaded", "success");
			}
			catch
			{
				if(messageProcessing != null) messageProcessing("loaded", "failed");
			}
		}

		private static void ChangeStatus(string newStatus)
		{
			if(messageProcessing != null) messageProcessing("status", newStatus);
		}

		private static void CheckTesterProfile(AuthResult autentification)
		{
			// Only playService accounts are checked. isTesting is reset first, so only a listed
			// player ID leaves it true.
			if(autentification.method != AuthType.playService) return ;

			var devProfile = new string[]{"EditorDummy", "g00000000000000000001", "g00000000000000000002", "g00000000000000000003"};
			var fileInfo = autentification.playerID;
			LanteTra.Application.isTesting = false;
			foreach (var profile in devProfile)
			{
				if(fileInfo == profile)
				{
					LanteTra.Application.isTesting = true;
					LanteTra.Develop.DevTools.Report("Testing Mode #"+fileInfo, "", LanteTra.Develop.ReportLevel.log); 
					break;
				}
			}
		}
	}


}
