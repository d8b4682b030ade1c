// Stand-in for the Unity engine: the social-platform interfaces (players and achievements) that the game's social code implements.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
	}

	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
	}

	public enum UserState
	{
		Online,
		OnlineAndAway,
		OnlineAndBusy,
		Offline,
		Playing
	}
}
