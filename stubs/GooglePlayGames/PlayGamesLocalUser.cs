// Stand-in for Google Play Games: the signed-in player (GooglePlayGames.PlayGamesLocalUser).
// It has no avatar: AvatarURL and image are null.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform platform;

		internal PlayGamesLocalUser(PlayGamesPlatform platform)
		{
			this.platform = platform;
		}

		public string id
		{
			get { return platform.playerId ?? string.Empty; }
		}

		public string userName
		{
			get { return platform.playerName ?? string.Empty; }
		}

		public string AvatarURL
		{
			get { return null; }
		}

		public Texture2D image
		{
			get { return null; }
		}

		public bool isFriend
		{
			get { return false; }
		}

		public UserState state
		{
			get { return UserState.Online; }
		}

		public bool authenticated
		{
			get { return platform.authenticated; }
		}

		public bool underage
		{
			get { return false; }
		}

		public IUserProfile[] friends { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			platform.Authenticate(callback, false);
		}

		public void Authenticate(Action<bool, string> callback)
		{
			platform.Authenticate((success) => callback(success, success ? string.Empty : "Sign-in refused"), false);
		}

		// the stand-in player has no friends
		public void LoadFriends(Action<bool> callback)
		{
			// This stub always gives an empty list and success, whereas the service loads the
			// player's friends.
			friends = new IUserProfile[0];
			NextFrame.Run(() => callback(true));
		}
	}
}
