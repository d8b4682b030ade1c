using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DB;
using DB.Activty;
using DB.Events;
using DB.GUI.Garage;
using DB.GUI.Garage.Perks;
using DB.GUI.Garage.Quests;
using DB.GUI.Garage.Storage.Chests;
using DB.Progress;
using DB.Progress.Quests;
using LanteTra.Common;
using LanteTra.UI;
using Xunit;

namespace Game.Tests
{
	// the character menu: perks, statistics, quests, level-up
	public class ProgressTests
	{
		// a player in the garage: one car, the training done, every garage partition open; extra sections as a test needs
		static void StartInGarage(string quests = "", string sections = "\"player\":{\"level\":1,\"silver\":1000,\"fuel\":8}")
		{
			GameRun.StartWithSave("{\"common\":{\"version\":1015}," + sections + ","
				+ "\"cars\":{\"own_list\":[{\"model\":4,\"name\":\"\",\"styling\":{\"currentVariants\":[]}}],\"sel\":4},"
				+ "\"quest\":{\"list\":[" + quests + "],\"compl\":[262142,0,0,0]},\"progress\":\"/wMAAAAAAAAAAAA=\"}");
			WaitGarage();
		}

		static Toolkit toolkit;
		static void WaitGarage()
		{
			GameRun.RunUntil(() => GameRun.Current<DB.Environments.OwnerGarage>() == null, 5);
			Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.OwnerGarage>() != null, 600), "no garage: " + LanteTra.Environment.current);
			Manager.onGarageToolkitChanged += e => toolkit = e.toolkit;
			GameRun.RunUntil(() => false, 1);
		}

		// the saved profile as the game reads it
		static Dictionary<string, object> Saved()
		{
			return LanteTra.DataProcess.Json.Parse(GameRun.SavedText()) as Dictionary<string, object>;
		}

		// the game saves by itself (at most 15 s after a change); then the device starts it again
		static void RestartWhenSaved(Func<Dictionary<string, object>, bool> saved)
		{
			Assert.True(GameRun.RunUntil(() => saved(Saved()), 600));
			GameRun.Restart();
			WaitGarage();
		}

		// taps the item until its screen opens (menu items take taps once they have come in: their timers count real time)
		static T Open<T>(Element item) where T : Toolkit
		{
			toolkit = null;
			Assert.True(GameRun.RunUntil(() => item.realVisible && item.v2Size.x > 0, 10));
			for (int i = 0; i < 30 && !(toolkit is T); i++)
			{
				GameRun.Tap(item);
				GameRun.RunUntil(() => toolkit is T, 1);
			}
			Assert.True(GameRun.RunUntil(() => toolkit is T && toolkit.activated, 5), typeof(T).Name + " not opened: " + toolkit);
			GameRun.RunUntil(() => false, 1);
			return (T)toolkit;
		}

		// a random race's end, raised as Drag_Base raises it
		static void RaceEnded(bool winner)
		{
			Manager.Race_Ended(new DB.Race.Race(new Activity_Random(0)), new DB.Race.ProgressState { winner = winner });
		}

		// a drag race's start, raised as Drag_Base raises it when the lights turn green
		static void Started(DB.Physic.Car.ShiftingState state)
		{
			var activity = new Activity_Random(0) { raceDefinition = RaceDefinition.drag_402 };
			var race = new DB.Race.Drag.Drag_Random(activity, null);
			Manager.Race_Begin(race);
			typeof(DB.Race.Race).GetMethod("StartEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(race, new object[] { state });
		}

		[Fact]
		public void PerkLearnedWithSkillPointsRaisesFuelCapacity()
		{
			StartInGarage("", "\"player\":{\"fuel\":8},\"perks\":{\"point\":2}");
			Assert.Equal(8, PlayerState.maxFuel);
			var gui = GameRun.Current<DB.Environments.OwnerGarage>().garageGUI;
			var character = Open<Menu_Character>(gui.rootNode.GetChild(e => e.name == "char", true));
			var perks = Open<MenuPerks>(character.container.GetChild<MenuItem_Char_Perks>(true));

			// the fuel capacity perk of the first tier (below the screen's edge in its list: its button is tapped as the framework emulates it)
			var elements = new List<Element>();
			perks.container.EachChildren(e => { if (e is PerkElement) { elements.Add(e); } }, true);
			var element = elements[Perk.GetByTier(PerkTier.tier_1).FindIndex(p => p.id == PerkID.fuel_capacity_T1)];
			element.firstChild.nextElement.nextElement.Tap_Emul(new FingerTouchState(0));
			Assert.True(Perk.IsLearned(PerkID.fuel_capacity_T1));
			Assert.Equal(1, Perk.GetAvailablePoints());
			Assert.Equal(9, PlayerState.maxFuel);

			RestartWhenSaved(json => json.GetJSON("perks").GetInt("state") == 1 << (int)PerkID.fuel_capacity_T1);
			Assert.True(Perk.IsLearned(PerkID.fuel_capacity_T1));
			Assert.Equal(1, Perk.GetAvailablePoints());
			Assert.Equal(9, PlayerState.maxFuel);
		}

		[Fact]
		public void StatisticAndAchievementShowTheNumbersOfARace()
		{
			StartInGarage();
			var gui = GameRun.Current<DB.Environments.OwnerGarage>().garageGUI;
			Open<Menu_Character>(gui.rootNode.GetChild(e => e.name == "char", true));
			// Menu_Character disables its statistic item (no taps): the call its MenuItem_Char_Stat makes
			gui.PushToolkit(new MenuStatistic(DB.Environments.OwnerGarage.current));
			Assert.True(GameRun.RunUntil(() => toolkit is MenuStatistic && toolkit.activated, 5));

			// a won random race: its end and its resources
			RaceEnded(true);
			Resource.GetResource(ResourceID.metall).AddCount(3, ResourceSource.raceWin);
			GameRun.RunUntil(() => false, 0.5f);

			Assert.Equal(3, Statistics.resources.reources_earn_all);
			Assert.NotNull(toolkit.container.GetChild(e => e is Label && ((Label)e).text == "3", true));
			var achievements = new List<UnityEngine.SocialPlatforms.IAchievement>();
			Social_Controller.active.Achivement_GetList(list => achievements.AddRange(list));
			GameRun.RunUntil(() => achievements.Count > 0, 1); // the service answers on a later frame
			Assert.Contains(achievements, a => a.id == "ACHIEVEMENT_ID_WINNER" && !a.completed);

			RestartWhenSaved(json => json.GetJSON("stats").GetJSON("res").GetJSON("res").GetInt("all") == 3);
			Assert.Equal(3, Statistics.resources.reources_earn_all);
		}

		// an achievement's count is kept in the save and goes on after a restart (Winner, the first in the list: 100 wins)
		[Fact]
		public void AchievementCountGoesOnAfterARestart()
		{
			StartInGarage();
			Func<Dictionary<string, object>, int> wins = json => json.GetJSON("achivements").GetArray("list").GetJSON(0).GetInt("count");
			RaceEnded(true);
			GameProgress.ForseSave(); // as a race's end saves
			RestartWhenSaved(json => wins(json) == 1);
			RaceEnded(true);
			GameProgress.ForseSave();
			Assert.True(GameRun.RunUntil(() => wins(Saved()) == 2, 600));
		}

		[Fact]
		public void QuestStepAdvancedByARaceThenFinishedFromTheQuestScreen()
		{
			// quest 315: seven random races won in a row, six of them done
			StartInGarage("{\"id\":315,\"step\":[{\"cnt\":6}]}");
			var quest = Quest.GetExisting(QuestID.region_3_quest_315) as VisibleQuest;
			RaceEnded(true);
			Assert.Equal(QuestState.complited, quest.state);
			int silver = PlayerState.silver;

			var gui = GameRun.Current<DB.Environments.OwnerGarage>().garageGUI;
			var screen = Open<QuestTB>(gui.rootNode.GetChild(e => e is QuestShortcut && ((QuestShortcut)e).quest == quest, true));
			GameRun.Tap(screen.container.GetChild<Button_Green>(true));

			// the button acts 0.16 s (real time) after the finger is lifted
			Assert.True(GameRun.RunUntil(() => quest.state == QuestState.finished, 20));
			Assert.Equal(silver + 7300, PlayerState.silver);
			Assert.NotNull(Quest.GetExisting(QuestID.region_3_quest_316));

			RestartWhenSaved(json => Quest.GetComplited(QuestID.region_3_quest_315) && json.GetJSON("player").GetInt("silver") == silver + 7300);
			Assert.Null(Quest.GetExisting(QuestID.region_3_quest_315));
			Assert.True(Quest.GetComplited(QuestID.region_3_quest_315));
			Assert.NotNull(Quest.GetExisting(QuestID.region_3_quest_316));
			Assert.Equal(silver + 7300, PlayerState.silver);
		}

		[Fact]
		public void ExperienceLevelsUpAndPaysTheLevelRewards()
		{
			StartInGarage();
			int silver = PlayerState.silver, gold = PlayerState.gold;
			PlayerState.AddExperiance(100);

			Assert.Equal(2, PlayerState.level);
			Assert.Equal(silver + 5000, PlayerState.silver);
			Assert.Equal(gold + 15, PlayerState.gold);
			Assert.Equal(1, Perk.GetAvailablePoints());
			Assert.NotNull(Quest.GetExisting(QuestID.training_LevelUp));

			RestartWhenSaved(json => json.GetJSON("player").GetInt("level") == 2 && json.GetJSON("perks").GetInt("point") == 1);
			Assert.Equal(2, PlayerState.level);
			Assert.Equal(silver + 5000, PlayerState.silver);
			Assert.Equal(1, Perk.GetAvailablePoints());
		}

		// an in-row step: a lost race resets its count; a finished step keeps its count whatever follows; quest 316's best
		// starts in a row start again after a poorer start
		[Fact]
		public void InRowStepResetsOnALossAndTheQuestCompletesOnce()
		{
			StartInGarage("{\"id\":315,\"step\":[{\"cnt\":5}]},{\"id\":316,\"step\":[{\"cnt\":2}]}");
			var starts = (DB.Progress.Quests.Incremental)Quest.GetExisting(QuestID.region_3_quest_316).steps[0];
			Started(DB.Physic.Car.ShiftingState.best);
			Assert.Equal(3, starts.correntCount);
			Started(DB.Physic.Car.ShiftingState.good);
			Assert.Equal(0, starts.correntCount);

			var quest = Quest.GetExisting(QuestID.region_3_quest_315);
			var step = (DB.Progress.Quests.Incremental)quest.steps[0];
			RaceEnded(true);
			Assert.Equal(6, step.correntCount);
			RaceEnded(false);
			Assert.Equal(0, step.correntCount);
			Assert.Equal(0f, step.progress);
			for (int i = 0; i < 7; i++) { RaceEnded(true); }
			Assert.Equal(QuestState.complited, quest.state);
			RaceEnded(false);
			Assert.Equal(7, step.correntCount);
			Assert.Equal(QuestState.complited, quest.state);
		}

		// finishing pays once, only a complete quest; a skipped step is complete and its price falls with progress
		[Fact]
		public void FinishPaysOnlyACompleteQuestOnceAndSkipPriceFallsWithProgress()
		{
			StartInGarage("{\"id\":315,\"step\":[{\"cnt\":0}]},{\"id\":208,\"step\":[{\"cnt\":6},{\"cnt\":10}]}");
			int silver = PlayerState.silver;
			var quest = Quest.GetExisting(QuestID.region_2_Spender);
			quest.Finish();
			Assert.Equal(QuestState.intProgress, quest.state);
			Assert.Equal(silver, PlayerState.silver);

			// price * (1 - progress), rounded: spend boosters 90 at 6/12, fuel 40 at 10/20
			Assert.Equal(45, quest.steps[0].realSkipPrice);
			Assert.Equal(20, quest.steps[1].realSkipPrice);
			Assert.Equal(220, Quest.GetExisting(QuestID.region_3_quest_315).steps[0].realSkipPrice);

			quest.steps[0].Skip();
			Assert.Equal(QuestState.intProgress, quest.state);
			PlayerState.DecrementFuel(8);
			PlayerState.AddFuel(8);
			PlayerState.DecrementFuel(2);
			Assert.Equal(QuestState.complited, quest.state);

			int boosters = DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_nitro_capacity_T1).count;
			quest.Finish();
			quest.Finish();
			Assert.Equal(silver + 8000, PlayerState.silver);
			Assert.Equal(boosters + 5, DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_nitro_capacity_T1).count);
			Assert.NotNull(Quest.GetExisting(QuestID.region_2_Supershifter));
		}

		// tiers open after 4 and 10 points spent and cost 1, 2, 3; no perk is learned twice or without points
		[Fact]
		public void PerkTiersOpenWithSpentPointsAndCostMore()
		{
			StartInGarage("", "\"player\":{\"level\":1},\"perks\":{\"point\":9}");
			var t1 = Perk.GetByTier(PerkTier.tier_1);
			var t2 = Perk.GetByTier(PerkTier.tier_2);
			Assert.False(t2[0].TryUpgrade());
			for (int i = 0; i < 3; i++) { Assert.True(t1[i].TryUpgrade()); }
			Assert.False(t1[0].TryUpgrade());
			Assert.False(Perk.TierAvailable(PerkTier.tier_2));
			Assert.True(t1[3].TryUpgrade());
			Assert.True(t2[0].TryUpgrade());
			Assert.Equal(3, Perk.GetAvailablePoints());
			Assert.Equal(6, Perk.GetUsedPoints());
			Assert.Equal(4, Perk.GetNeedUsedPoints(PerkTier.tier_3));
			Assert.True(t2[1].TryUpgrade());
			Assert.False(t2[2].TryUpgrade());
			Assert.Equal(1, Perk.GetAvailablePoints());
		}

		// the experience margins: 100 for level 2, then i * ((i - 1) * (190 + 30 i) + 120); several levels at once each pay their rewards
		[Fact]
		public void ExperienceMarginsLevelUpSeveralTimesWithEachLevelsRewards()
		{
			StartInGarage();
			PlayerState.AddExperiance(99);
			Assert.Equal(1, PlayerState.level);
			int silver = PlayerState.silver, fuel = PlayerState.fuel;
			PlayerState.AddExperiance(1 + 3 * (2 * (190 + 90) + 120) - 100);
			Assert.Equal(4, PlayerState.level);
			Assert.Equal(silver + 5000 + 7000 + 9000, PlayerState.silver);
			Assert.Equal(3, Perk.GetAvailablePoints());
			Assert.Equal(2, DB.Boosters.Booster.GetBooster(DB.Boosters.BoosterId.car_sport_fuel_T2).count);
			Assert.Equal(2040, PlayerState.GetLevelProgress().minExpa);
		}

		// at a race's end the level's rewards wait for its LevelUp screen: paid when it has come in, closed by a tap
		[Fact]
		public void LevelUpAtARacesEndPaysWhenItsScreenHasComeIn()
		{
			StartInGarage();
			int silver = PlayerState.silver;
			var screen = new LanteTra.UI.Rect().Style("width:100%;height:100%;").AppendToRoot();
			RewardAction.EnableRewards();
			PlayerState.AddExperiance(100);
			Assert.Equal(2, PlayerState.level);
			Assert.Equal(silver, PlayerState.silver);

			bool closed = false;
			RewardAction.ExecuteRewards(screen, () => closed = true);
			Assert.True(GameRun.RunUntil(() => PlayerState.silver == silver + 5000, 5));
			Assert.Equal(1, Perk.GetAvailablePoints());
			GameRun.Tap(screen);
			Assert.True(GameRun.RunUntil(() => closed, 5));
			RewardAction.DesableRewards();
		}
	}
}
