using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
	// Runs the program as the host does: the scene's object with MainLoop, the engine stand-in's frames, and the
	// asset server on this machine. Each Start is a new device (its own data folder); after the first, the game
	// is started again through its own restart (LanteTra.Application.PrepareToRestert).
	static class GameRun
	{
		// TEST_ASSET_PORT: for test runs side by side on one machine
		static readonly int serverPort = int.Parse(Environment.GetEnvironmentVariable("TEST_ASSET_PORT") ?? "8431");
		static bool started;
		public static string dataFolder;
		// the Google Play stand-in's player (GPG_PLAYER_ID's default): his key encodes his save
		public const string playerId = "g20000000000000000001";

		public static string profileFolder
		{
			get { return Path.Combine(dataFolder, "persistent", "google", playerId); }
		}

		// the profile's bytes as GameProgress writes and reads them: XOR with the player's id
		public static byte[] Code(byte[] data)
		{
			byte[] key = Encoding.UTF8.GetBytes(playerId);
			for (int i = 0; i < data.Length; i++) { data[i] ^= key[i % key.Length]; }
			return data;
		}

		// the profile as the game saved it
		public static string SavedText()
		{
			return Encoding.UTF8.GetString(Code(File.ReadAllBytes(Path.Combine(profileFolder, "progress.sav"))));
		}

		// a device whose player already has this profile (the save's JSON), signed in before
		public static void StartWithSave(string json)
		{
			Start(() =>
			{
				Directory.CreateDirectory(profileFolder);
				File.WriteAllBytes(Path.Combine(profileFolder, "progress.sav"), Code(Encoding.UTF8.GetBytes(json)));
				PlayerPrefs.SetString("language", "en");
				PlayerPrefs.SetString("authMethod", "playService");
			});
		}

		public static void Start(Action prepareDevice = null)
		{
			if (!started) { AssetServer.Start(serverPort, AssetServer.folder); }
			Time.realClock = false; // the game's timers count the frames' time, as the race's controls expect
			UnityEngine.Random.InitState(1); // the same opponents and rolls on every run
			Environment.SetEnvironmentVariable("GAME_HOSTS", "cdn.game.example=127.0.0.1:" + serverPort);
			dataFolder = Path.Combine(Path.GetTempPath(), "dragracing_test_" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataFolder);
			if (prepareDevice != null) { prepareDevice(); }
			if (!started)
			{
				started = true;
				UnityEngine.Object.DontDestroyOnLoad(new GameObject("Main").AddComponent(Type.GetType("MainLoop, Assembly-CSharp", true)));
			}
			else
			{
				// a race that is still loading can't be taken down (its members' parts aren't all made): let it load
				if (LanteTra.Environment.current is DB.Environments.Race) { RunUntil(() => false, 2f); }
				LanteTra.Application.PrepareToRestert(() => { });
			}
		}

		// the game started again on the same device (its data folder kept), through its own restart
		public static void Restart()
		{
			LanteTra.Application.PrepareToRestert(() => { });
		}

		// runs frames of a tenth of a second (5 ms apart, for the downloads) until the condition holds; false when it did not within the game time
		public static bool RunUntil(Func<bool> condition, float seconds = 120f)
		{
			for (float t = 0; t < seconds; t += 0.1f)
			{
				Player.Frame(0.1f);
				if (condition()) { return true; }
				Thread.Sleep(5);
			}
			return false;
		}

		// a finger put down on the middle of the element and lifted, a frame each (touches count from the bottom of the screen)
		// runs it as on a phone set to Russian, whose culture writes and reads a decimal comma
		public static void OnDecimalCommaPhone(Action play)
		{
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
			try { play(); }
			finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		}

		public static void Tap(LanteTra.UI.Element e)
		{
			Vector2 p = e.v2Position + e.v2Size * 0.5f;
			Input.TouchDown(0, new Vector2(p.x, Screen.height - p.y));
			Player.Frame(0.1f);
			Input.TouchUp(0);
			Player.Frame(0.1f);
		}

		// the first element of that name under the current screen's root
		public static LanteTra.UI.Element Find(string name)
		{
			return Find(e => e.name == name);
		}

		// the first element under the current screen's root that matches
		public static LanteTra.UI.Element Find(Func<LanteTra.UI.Element, bool> match, LanteTra.UI.Element e = null)
		{
			e = e ?? LanteTra.UI.GUI.active.rootNode;
			if (match(e)) { return e; }
			for (var c = e.firstChild; c != null; c = c.nextElement)
			{
				var found = Find(match, c);
				if (found != null) { return found; }
			}
			return null;
		}

		// the slot's booster window, the booster in it, its OK button (the framework's own taps: the slots sit under their holder's row)
		public static void PickBooster(DB.GUI.CityMap.BoosterSlot slot, DB.Boosters.BoosterId id)
		{
			slot.Tap_Emul(null);
			Func<LanteTra.UI.Element> ok = () => Find(e => e is DB.GUI.CityMap.BoosterSelectWindow.OkButton && e.realVisible && !e.removed);
			Xunit.Assert.True(RunUntil(() => ok() != null, 5), "no booster window");
			RunUntil(() => false, 1f);
			Find(e => e is DB.GUI.BoosterSmall && e.realVisible && ((DB.GUI.BoosterSmall)e).booster != null && ((DB.GUI.BoosterSmall)e).booster.id == id).Tap_Emul(null);
			RunUntil(() => false, 0.5f);
			Tap(ok());
			RunUntil(() => false, 1f);
		}

		public static T Current<T>() where T : LanteTra.Environment
		{
			return LanteTra.Environment.current as T;
		}
	}
}
