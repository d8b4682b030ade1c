// Stand-in for Unity Ads (UnityEngine.Advertisements): initialise, ask whether an ad is ready, show it.
// No ad network can be reached from here: once initialised every placement is ready, and a shown ad
// ends at once as a watched one (ShowResult.Finished), so the game's reward code runs.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Finished,
		Skipped
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static string gameId;

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized
		{
			get { return gameId != null; }
		}

		public static void Initialize(string appId)
		{
			gameId = appId;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Finished);
		}
	}
}
