using System;
using System.IO;
using System.Text;
using DB;
using DB.Progress;
using DB.Progress.MetaData;
using LanteTra;
using LanteTra.UI;
using Xunit;

namespace Game.Tests
{
	public class AccountTests
	{
		// a player in the garage: the career intro done
		const string garage = "{\"common\":{\"version\":1015},\"quest\":{\"list\":[],\"compl\":[2]}}";
		// the same player with silver and 5 saves behind him
		const string richGarage = "{\"common\":{\"version\":1015},\"quest\":{\"list\":[],\"compl\":[2]},\"player\":{\"silver\":777},"
			+ "\"metadata\":{\"cloudSave\":{\"currentRevision\":5}}}";

		static string persistent
		{
			get { return Path.Combine(GameRun.dataFolder, "persistent"); }
		}

		// the first element of the current screen of that class (the screens' own classes are often private)
		static Element Find(string className)
		{
			return LanteTra.UI.GUI.active == null ? null : GameRun.Find(e => e.GetType().Name == className);
		}

		static void WaitForGarage()
		{
			Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.OwnerGarage>() != null));
			GameRun.RunUntil(() => false, 3);
		}

		// the garage's back button: the main menu
		static void OpenMenu()
		{
			WaitForGarage();
			GameRun.Current<DB.Environments.OwnerGarage>().Escape();
			Assert.True(GameRun.RunUntil(() => Find("MainPage") != null, 5));
			GameRun.RunUntil(() => false, 1);
		}

		static void Escape()
		{
			LanteTra.Environment.current.Escape();
			GameRun.RunUntil(() => false, 1);
		}

		// waits for the restart the game asked for, then for the screen it gets to
		static void WaitForRestart(Func<bool> screen)
		{
			Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.Initialization>() != null, 30));
			Assert.True(GameRun.RunUntil(screen));
		}

		static void ChooseLanguage(string language)
		{
			Assert.True(GameRun.RunUntil(() => Find("LanguageSelect") != null, 60));
			GameRun.RunUntil(() => false, 1);
			Element flag = null;
			Find("LanguageSelect").EachChildren(e =>
			{
				if (e.GetType().Name == "LanguageFlag" && (string)e.GetType().GetField("language").GetValue(e) == language) { flag = e; }
			});
			GameRun.Tap(flag);
			Assert.True(GameRun.RunUntil(() => Find("LanguageConfirmButton").realVisible, 10));
			GameRun.RunUntil(() => false, 1);
			GameRun.Tap(Find("LanguageConfirmButton"));
		}

		// the two buttons of GameRevisionSelector: local, then cloud
		static Element RevisionButton(int index)
		{
			Assert.True(GameRun.RunUntil(() => Find("GameRevisionSelector") != null, 60));
			GameRun.RunUntil(() => false, 1);
			var buttons = new System.Collections.Generic.List<Element>();
			Find("GameRevisionSelector").EachChildren(e => { if (e.GetType().Name == "SevisionSelectorButton") { buttons.Add(e); } }, true);
			return buttons[index];
		}

		// a system language the game has no texts for asks for one; the main menu's tile restarts in another
		[Fact]
		public void UnknownSystemLanguageAsksForOneAndTheMenuTileRestartsInAnother()
		{
			System.Environment.SetEnvironmentVariable("GAME_LANGUAGE", "German");
			try
			{
				GameRun.Start();
				ChooseLanguage("fr");
				Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.Races.Drag>() != null));
				Assert.Equal("fr", UnityEngine.PlayerPrefs.GetString("language", null));
				Assert.Equal("Début de carrière...", Localization.GetString("startWindow.beginCareer"));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
			}

			GameRun.StartWithSave(garage);
			OpenMenu();
			GameRun.Tap(Find("Languages"));
			ChooseLanguage("ru");
			WaitForRestart(() => GameRun.Current<DB.Environments.OwnerGarage>() != null);
			Assert.Equal("ru", UnityEngine.PlayerPrefs.GetString("language", null));
			Assert.Equal("В гараж", Localization.GetString("mainMenu.toGarage"));
		}

		// Google Play refuses, the sign-in screen offers the local save; its profile is kept in its own folder
		[Fact]
		public void RefusedGooglePlaySignInLetsThePlayerChooseTheLocalSave()
		{
			System.Environment.SetEnvironmentVariable("GPG_SIGNIN", "refuse");
			try
			{
				GameRun.Start();
				Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.ProfileSelect>() != null && Find("LocalSaveButton") != null));
				GameRun.RunUntil(() => false, 1);
				GameRun.Tap(Find("LocalSaveButton"));
				Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.Races.Drag>() != null));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("GPG_SIGNIN", null);
			}
			Assert.Equal("local", UnityEngine.PlayerPrefs.GetString("authMethod", null));
			Assert.Equal(Path.Combine(persistent, "local"), GameProgress.profileDirectory.TrimEnd('/', '\\'));
			Assert.False(Directory.Exists(Path.Combine(persistent, "google")));
		}

		// escape on the main menu saves and quits; the profile tile's logout goes back to the sign-in screen
		[Fact]
		public void QuitSavesAndLogoutGoesBackToSignIn()
		{
			GameRun.StartWithSave(garage);
			OpenMenu();
			File.Delete(Path.Combine(GameRun.profileFolder, "progress.sav"));
			Escape();
			Assert.True(UnityEngine.Application.quitRequested);
			UnityEngine.Application.quitRequested = false;
			Assert.Contains("\"compl\":[2,", GameRun.SavedText());

			GameRun.Tap(Find("LogoutButton"));
			WaitForRestart(() => GameRun.Current<DB.Environments.ProfileSelect>() != null && Find("GooglePlaySeriveButton") != null);
			Assert.Equal("undef", UnityEngine.PlayerPrefs.GetString("authMethod", null));
		}

		// the settings page's music slider; the level is saved in the profile's cfg and loaded after a restart
		[Fact]
		public void SettingsKeepTheAudioLevelsInTheProfile()
		{
			GameRun.StartWithSave(garage);
			OpenMenu();
			GameRun.Tap(Find("Invite"));
			Assert.True(File.Exists(Path.Combine(persistent, "shareImage.png")));
			Assert.Contains(UnityEngine.AndroidJavaObject.calls, c => c.Contains(".startActivity("));
			GameRun.Tap(Find("MainTile"));
			Assert.True(GameRun.RunUntil(() => Find("Audio") != null, 5));
			Assert.NotNull(Find("Cash"));
			GameRun.RunUntil(() => false, 1);
			GameRun.Tap(Find("SettiningFloatSlider"));
			Assert.Equal(0.5f, Config.audio.music, 2);
			Escape();
			Escape();
			UnityEngine.Application.quitRequested = false;
			Assert.Contains("\"audio\":{\"music\":0.5,\"cars\":1,\"env\":1}", GameRun.SavedText());

			Config.audio.music = 1;
			GameRun.Restart();
			WaitForRestart(() => GameRun.Current<DB.Environments.OwnerGarage>() != null);
			Assert.Equal(0.5f, Config.audio.music, 2);
		}

		// the audio levels saved on a device whose culture writes a decimal comma (a Russian phone): the saved levels stay JSON
		[Fact]
		public void AudioLevelsAreSavedAsJsonOnADecimalCommaDevice()
		{
			GameRun.StartWithSave("{\"common\":{\"version\":1015},\"quest\":{\"list\":[],\"compl\":[2]},\"cfg\":{\"audio\":{\"music\":0.5}}}");
			OpenMenu();
			GameRun.OnDecimalCommaPhone(Escape);
			UnityEngine.Application.quitRequested = false;
			Assert.Contains("\"audio\":{\"music\":0.5,", GameRun.SavedText());
		}

		// the cloud tile saves to Google Play; another device of the player takes the cloud copy
		[Fact]
		public void CloudSaveIsTakenOnAnotherDevice()
		{
			string cloud = Path.Combine(Path.GetTempPath(), "dragracing_cloud_" + Guid.NewGuid().ToString("N"));
			System.Environment.SetEnvironmentVariable("GPG_SAVE_DIR", cloud);
			try
			{
				GameRun.StartWithSave(richGarage);
				OpenMenu();
				GameRun.Tap(Find("CloudSave"));
				Assert.True(GameRun.RunUntil(() => Social_Controller.active.cloudSaveRoutine == CloudSaveRoutine.idle, 10));
				GameRun.RunUntil(() => false, 1);
				GameRun.Tap(Find("CloudSaveButton"));
				string metaFile = Path.Combine(cloud, GameRun.playerId, "progress.sav.meta");
				Assert.True(GameRun.RunUntil(() => File.Exists(metaFile) && GameMetaData.cloudSave.rootRevision == 5, 20));
				string meta = File.ReadAllText(metaFile);
				Assert.StartsWith("5:", meta.Split('\n')[2]);
				Assert.Equal(5, GameMetaData.cloudSave.rootRevision);

				GameRun.StartWithSave(garage);
				GameRun.Tap(RevisionButton(1));
				WaitForRestart(() => GameRun.Current<DB.Environments.OwnerGarage>() != null);
				Assert.Equal(777, PlayerState.silver);
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("GPG_SAVE_DIR", null);
			}
		}

		// the rate window as the city map opens it once its cooldown has passed (the map itself waits for its
		// bundles): it starts a new cooldown, and rating opens the store's page
		[Fact]
		public void RateWindowStartsItsCooldownAndOpensTheStore()
		{
			GameRun.StartWithSave("{\"common\":{\"version\":1015},\"quest\":{\"list\":[],\"compl\":[2]},"
				+ "\"stats\":{\"common\":{\"ingameTime\":5000}},\"metadata\":{\"rate\":{\"state\":1,\"lastRequest\":2000}}}");
			WaitForGarage();
			new DB.GUI.Popup.RateUsWindow();
			Assert.True(GameMetaData.rateGame.lastRateRequest >= 5000);
			GameRun.RunUntil(() => false, 1);
			GameRun.Tap(Find("NotificationButtonGreen"));
			Assert.True(GameRun.RunUntil(() => GameMetaData.rateGame.state == RateState.rated, 10));
			Assert.Equal("market://details?id=" + UnityEngine.Application.bundleIdentifier, UnityEngine.Application.openedURLs[UnityEngine.Application.openedURLs.Count - 1]);
		}

		// a device whose Google Play player has no profile on it, with what prepare puts there
		static void StartDevice(Action<string> prepare)
		{
			GameRun.Start(() =>
			{
				Directory.CreateDirectory(GameRun.profileFolder);
				UnityEngine.PlayerPrefs.SetString("language", "en");
				UnityEngine.PlayerPrefs.SetString("authMethod", "playService");
				prepare(GameRun.profileFolder);
			});
		}

		// a profile file that is missing, corrupt, or still where the first versions kept it
		[Fact]
		public void ProfileLoadPaths()
		{
			string cloud = Path.Combine(Path.GetTempPath(), "dragracing_cloud_" + Guid.NewGuid().ToString("N"));
			System.Environment.SetEnvironmentVariable("GPG_SAVE_DIR", cloud);
			try
			{
				// missing: the player's cloud copy is loaded
				StartDevice(folder =>
				{
					Directory.CreateDirectory(Path.Combine(cloud, GameRun.playerId));
					File.WriteAllBytes(Path.Combine(cloud, GameRun.playerId, "progress.sav"), GameRun.Code(Encoding.UTF8.GetBytes(richGarage)));
					File.WriteAllText(Path.Combine(cloud, GameRun.playerId, "progress.sav.meta"), "1\n60\n5:60");
				});
				WaitForGarage();
				Assert.True(GameProgress.loadedFromCloud);
				Assert.Equal(777, PlayerState.silver);

				// missing, with the cloud switched off by a progress reset: a new player, not the cloud's
				StartDevice(folder => UnityEngine.PlayerPrefs.SetString("system.CloudSave", "off"));
				Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.Races.Drag>() != null));
				Assert.Equal(0, PlayerState.silver);
				Assert.False(UnityEngine.PlayerPrefs.HasKey("system.CloudSave"));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("GPG_SAVE_DIR", null);
			}

			// corrupt: the last good load is put back
			StartDevice(folder =>
			{
				File.WriteAllBytes(Path.Combine(folder, "progress.sav"), GameRun.Code(Encoding.UTF8.GetBytes("{\"common\":{\"ver")));
				File.WriteAllBytes(Path.Combine(folder, "last_success.sav"), GameRun.Code(Encoding.UTF8.GetBytes(richGarage)));
			});
			Assert.True(GameRun.RunUntil(() => Find("SaveCorrupted") != null));
			GameRun.RunUntil(() => false, 1);
			GameRun.Tap(Find("NotificationButtonGreen"));
			WaitForGarage();
			Assert.Equal(777, PlayerState.silver);

			// legacy: persistentDataPath/progress.sav moves into the player's folder, the old file is kept renamed
			string legacy = richGarage.Replace("}}}", "}},\"pad\":\"" + new string('-', 512) + "\"}");
			StartDevice(folder => File.WriteAllBytes(Path.Combine(folder, "..", "..", "progress.sav"), GameRun.Code(Encoding.UTF8.GetBytes(legacy))));
			WaitForGarage();
			Assert.Equal(777, PlayerState.silver);
			Assert.True(File.Exists(Path.Combine(persistent, "legacy_save.sav")));
			Assert.False(File.Exists(Path.Combine(persistent, "progress.sav")));
		}

		// GameRevisionSelector: a cloud copy no newer than the profile's root is not offered; keeping the local one
		// makes the cloud's revision the root, so it is not offered again
		[Fact]
		public void CloudRevisionChoice()
		{
			string cloud = Path.Combine(Path.GetTempPath(), "dragracing_cloud_" + Guid.NewGuid().ToString("N"));
			System.Environment.SetEnvironmentVariable("GPG_SAVE_DIR", cloud);
			try
			{
				Directory.CreateDirectory(Path.Combine(cloud, GameRun.playerId));
				File.WriteAllBytes(Path.Combine(cloud, GameRun.playerId, "progress.sav"), GameRun.Code(Encoding.UTF8.GetBytes(richGarage)));
				File.WriteAllText(Path.Combine(cloud, GameRun.playerId, "progress.sav.meta"), "1\n60\n5:60");

				GameRun.StartWithSave(garage.Replace("}}", "},\"metadata\":{\"cloudSave\":{\"rootRevision\":5}}}"));
				WaitForGarage();
				GameRun.RunUntil(() => false, 3);
				Assert.Null(Find("GameRevisionSelector"));
				Assert.Equal(CloudSincrinizationState.upToDate, GameRun.Current<DB.Environments.OwnerGarage>().cloudState);

				GameRun.StartWithSave(garage);
				GameRun.Tap(RevisionButton(0));
				Assert.True(GameRun.RunUntil(() => Find("GameRevisionSelector") == null, 10));
				Assert.Equal(0, PlayerState.silver);
				Assert.Equal(5, GameMetaData.cloudSave.rootRevision);
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("GPG_SAVE_DIR", null);
			}
		}
	}
}
