// Stand-in for the Unity engine: Application, the running program's data folder, platform, language and exit.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		// every message of Debug.Log*
		public static event LogCallback logMessageReceived;

		// set by Quit; the host's frame loop stops on it
		public static bool quitRequested;

		// the pages OpenURL was asked to open, and the page calls of ExternalCall, in order
		public static readonly List<string> openedURLs = new List<string>();
		public static readonly List<string> externalCalls = new List<string>();

		public static int targetFrameRate = -1;

		// a folder under the data folder (GAME_DATA_DIR), made on first use
		public static string persistentDataPath
		{
			get
			{
				string folder = Path.Combine(StandInSettings.dataFolder, "persistent");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		public static RuntimePlatform platform
		{
			get { return StandInSettings.Enum("GAME_PLATFORM", RuntimePlatform.Android); }
		}

		public static SystemLanguage systemLanguage
		{
			get { return StandInSettings.Enum("GAME_LANGUAGE", SystemLanguage.English); }
		}

		public static string bundleIdentifier
		{
			get { return StandInSettings.Get("GAME_BUNDLE_ID", "com.lantetra.dragracing"); }
		}

		public static string version
		{
			get { return StandInSettings.Get("GAME_VERSION", "1.0"); }
		}

		// nothing to open on this machine: the address is kept and printed
		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Console.Out.WriteLine("OpenURL: " + url);
		}

		// a call into the web page that hosts a web player: there is none, the call is kept and printed
		public static void ExternalCall(string functionName, params object[] args)
		{
			string call = functionName + "(" + string.Join(", ", args) + ")";
			externalCalls.Add(call);
			Console.Out.WriteLine("ExternalCall: " + call);
		}

		public static void Quit()
		{
			quitRequested = true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		LinuxPlayer,
		LinuxEditor
	}

	public enum SystemLanguage
	{
		English,
		French,
		German,
		Russian,
		Spanish
	}
}
