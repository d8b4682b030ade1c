// Stand-in for the Unity engine: the settings of this stand-in, read from environment variables with defaults.
//   GAME_DATA_DIR   the device's storage: PlayerPrefs file, persistentDataPath, the download cache (default ~/.dragracing)
//   GAME_RESOURCES  the folder Resources.Load reads (default: Assets/Resources found walking up from the
//                   current folder, then from the program's folder; a folder holding Game.csproj is skipped)
//   GAME_SCREEN     the screen size in pixels, WIDTHxHEIGHT (default 1280x720)
//   GAME_LANGUAGE   Application.systemLanguage, a SystemLanguage name (default English)
//   GAME_PLATFORM   Application.platform, a RuntimePlatform name (default Android)
//   GAME_DEVICE_ID  SystemInfo.deviceUniqueIdentifier (default: made once and kept in the data folder)
//   GAME_DEVICE_MODEL SystemInfo.deviceModel (default StandIn Device)
//   GAME_BUNDLE_ID  Application.bundleIdentifier (default com.lantetra.dragracing)
//   GAME_VERSION    Application.version (default 1.0)
//   GAME_HOSTS      host names WWW sends elsewhere, like a hosts file: comma-separated host=address[:port] pairs,
//                   e.g. cdn.game.example=127.0.0.1:8421 for the asset server (default: none)
using System;
using System.IO;

namespace UnityEngine
{
	public static class StandInSettings
	{
		public static string Get(string variable, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(variable);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		public static string dataFolder
		{
			get
			{
				string folder = Get("GAME_DATA_DIR", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dragracing"));
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		private static string _resourcesFolder;

		// null when no folder is found: every Resources.Load then gives null
		public static string resourcesFolder
		{
			get
			{
				string set = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				if (!string.IsNullOrEmpty(set)) return set;
				if (_resourcesFolder == null)
				{
					_resourcesFolder = FindResources(Directory.GetCurrentDirectory()) ?? FindResources(AppContext.BaseDirectory);
				}
				return _resourcesFolder;
			}
		}

		private static string FindResources(string start)
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "Assets", "Resources");
				if (Directory.Exists(candidate) && !File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return candidate;
			}
			return null;
		}

		public static int screenWidth
		{
			get { return ScreenSize(0, 1280); }
		}

		public static int screenHeight
		{
			get { return ScreenSize(1, 720); }
		}

		private static int ScreenSize(int part, int fallback)
		{
			string[] parts = Get("GAME_SCREEN", "1280x720").ToLowerInvariant().Split('x');
			int value;
			if (parts.Length == 2 && int.TryParse(parts[part].Trim(), out value) && value > 0) return value;
			return fallback;
		}

		public static T Enum<T>(string variable, T fallback) where T : struct
		{
			T value;
			return System.Enum.TryParse(Get(variable, fallback.ToString()), true, out value) ? value : fallback;
		}
	}
}
