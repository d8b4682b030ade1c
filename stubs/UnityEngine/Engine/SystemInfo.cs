// Stand-in for the Unity engine: SystemInfo, facts about the device (an identifier from a setting, no sensors).
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		// GAME_DEVICE_ID, else an identifier made once and kept in the data folder
		public static string deviceUniqueIdentifier
		{
			get
			{
				string set = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
				if (!string.IsNullOrEmpty(set)) return set;
				string file = Path.Combine(StandInSettings.dataFolder, "device_id");
				if (File.Exists(file)) return File.ReadAllText(file).Trim();
				string id = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, id);
				return id;
			}
		}

		public static string deviceModel
		{
			get { return StandInSettings.Get("GAME_DEVICE_MODEL", "StandIn Device"); }
		}

		// the device has no sensors unless the host says so (Input.acceleration is fed by it)
		public static bool supportsAccelerometer;
		public static bool supportsGyroscope;
	}
}
