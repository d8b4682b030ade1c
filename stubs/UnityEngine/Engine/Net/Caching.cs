// Stand-in for the Unity engine: Caching, the cache of downloaded bundles on disk: the folder "cache" of the
// data folder (GAME_DATA_DIR), one file per address and version (WWW.LoadFromCacheOrDownload fills it).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		internal static string folder
		{
			get
			{
				string f = Path.Combine(StandInSettings.dataFolder, "cache");
				Directory.CreateDirectory(f);
				return f;
			}
		}

		// the cache file of an address without its version: a hash of the address
		internal static string FileStem(string url)
		{
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(url));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}

		internal static string FileOf(string url, int version)
		{
			return Path.Combine(folder, FileStem(url) + "_" + version);
		}

		// keeps a download as the only cached version of its address
		internal static void Store(string url, int version, byte[] data)
		{
			string stem = FileStem(url) + "_";
			foreach (string old in Directory.GetFiles(folder, stem + "*")) File.Delete(old);
			string file = FileOf(url, version);
			File.WriteAllBytes(file + ".part", data);
			File.Move(file + ".part", file, true);
		}

		// deletes every cached file
		public static bool CleanCache()
		{
			// This stub always gives true, unlike Unity, which gives false while cached files are
			// in use.
			foreach (string f in Directory.GetFiles(folder)) File.Delete(f);
			return true;
		}

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(FileOf(url, version));
		}

		// bytes taken by the cached files
		public static long spaceOccupied
		{
			get
			{
				long total = 0;
				foreach (string f in Directory.GetFiles(folder)) total += new FileInfo(f).Length;
				return total;
			}
		}

		// bytes the cache may use: what it holds plus the free space of its disk
		public static long maximumAvailableDiskSpace
		{
			get
			{
				string f = folder;
				return spaceOccupied + new DriveInfo(Path.GetPathRoot(Path.GetFullPath(f))).AvailableFreeSpace;
			}
		}
	}
}
