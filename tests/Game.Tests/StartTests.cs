using System.IO;
using DB.Progress.Quests;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		// the start: a new player signs in through Google Play, and the game gives him the career intro race
		[Fact]
		public void NewPlayerIsSignedInAndGetsTheCareerIntro()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.Races.Drag>() != null));
			Assert.NotNull(Quest.GetExisting<DB.Progress.Quests.Training.CareerBegin>());
			Assert.Equal("playService", UnityEngine.PlayerPrefs.GetString("authMethod", null));
		}
	}
}
