// Stand-in for Google Play Games: the platform (GooglePlayGames.PlayGamesPlatform): sign-in of a stand-in
// player, sign-out, achievements and events kept in memory, the saved-game client. As the service does, it
// answers on a later frame (NextFrame), never inside the call.
// Settings: GPG_PLAYER_ID, GPG_PLAYER_NAME (the signed-in player), GPG_SIGNIN=refuse (sign-in fails).
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform sInstance;

		readonly PlayGamesClientConfiguration configuration;
		readonly PlayGamesLocalUser mLocalUser;
		readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		readonly IEventsClient events = new EventsClient();
		readonly ISavedGameClient savedGame;

		// the signed-in player, null when signed out
		internal string playerId;
		internal string playerName;

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			this.configuration = configuration;
			this.mLocalUser = new PlayGamesLocalUser(this);
			this.savedGame = new SavedGameClient(this);
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			sInstance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (sInstance == null)
					sInstance = new PlayGamesPlatform(new PlayGamesClientConfiguration());
				return sInstance;
			}
		}

		internal static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		internal bool authenticated
		{
			get { return playerId != null; }
		}

		public ILocalUser localUser
		{
			get { return mLocalUser; }
		}

		public IEventsClient Events
		{
			get { return events; }
		}

		public ISavedGameClient SavedGame
		{
			get { return configuration.savedGamesEnabled ? savedGame : null; }
		}

		/// <summary>
		/// Signs in the player named by GPG_PLAYER_ID / GPG_PLAYER_NAME; GPG_SIGNIN=refuse makes it fail.
		/// There is no account chooser here, so silent or not is the same. The answer comes on the next frame.
		/// </summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			NextFrame.Run(() =>
			{
				if (Setting("GPG_SIGNIN", string.Empty) == "refuse")
				{
					callback(false);
					return;
				}
				// the default id is none of the game's tester ids
				playerId = Setting("GPG_PLAYER_ID", "g20000000000000000001");
				playerName = Setting("GPG_PLAYER_NAME", "Player");
				callback(true);
			});
		}

		public void SignOut()
		{
			playerId = null;
			playerName = null;
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (authenticated)
				achievements[achievementID] = progress;
			bool reported = authenticated;
			if (callback != null)
				NextFrame.Run(() => callback(reported));
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			var list = new List<IAchievement>();
			foreach (var item in achievements)
				list.Add(new PlayGamesAchievement(item.Key, item.Value));
			NextFrame.Run(() => callback(list.ToArray()));
		}
	}

	class PlayGamesAchievement : IAchievement
	{
		public string id { get; private set; }
		public double percentCompleted { get; private set; }

		public PlayGamesAchievement(string id, double percentCompleted)
		{
			this.id = id;
			this.percentCompleted = percentCompleted;
		}

		public bool completed
		{
			get { return percentCompleted >= 100; }
		}
	}
}
