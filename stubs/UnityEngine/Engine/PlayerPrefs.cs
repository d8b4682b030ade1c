// Stand-in for the Unity engine: PlayerPrefs, small saved settings, kept as JSON in the file
// playerprefs.json of the data folder (GAME_DATA_DIR); written by Save and when the application quits.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		private static string file
		{
			get { return Path.Combine(StandInSettings.dataFolder, "playerprefs.json"); }
		}

		// read from the file on first use (again if the data folder changed)
		private static Dictionary<string, string> Values()
		{
			string path = file;
			if (values == null || loadedFrom != path)
			{
				values = File.Exists(path)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
					: new Dictionary<string, string>();
				loadedFrom = path;
			}
			return values;
		}

		public static void SetString(string key, string value)
		{
			Values()[key] = value;
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Values().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values().Remove(key);
		}

		public static void Save()
		{
			if (values == null) return;
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
