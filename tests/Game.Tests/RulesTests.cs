using System;
using System.Collections.Generic;
using Xunit;
using DB.Activty;
using DB.Chest;

namespace Game.Tests
{
	public class RulesTests
	{
		// a new profile: empty chests and regions, as GameProgress loads them
		static Region NewProfileRegion(int index)
		{
			DB.Events.Manager.Init();
			Chest.Load(new Dictionary<string, object>());
			Region.Load(new Dictionary<string, object>());
			Region.InitRegions();
			return Region.Get(index);
		}

		[Fact]
		public void RandomActivityIsRolledByRegionRulesAndReplacedAfterTheRace()
		{
			Region region = NewProfileRegion(0);
			Activity_Random activity = region.randomActivityList[0];

			Assert.Same(RaceDefinition.drag_402, activity.raceDefinition);
			Assert.Equal(350, activity.winMoney);
			Assert.Equal(100, activity.looseMoney);
			Assert.Equal(3, activity.bonusCards.Length);

			activity.RaceEnded(true);
			Assert.NotSame(activity, region.randomActivityList[0]);
		}

		[Fact]
		public void EventRaceIsRerolledWithThreeHourCooldown()
		{
			Region region = NewProfileRegion(0);
			Activity_Event ev = region.eventActivity;
			Assert.False(ev.onCooldown);
			Assert.Equal(1500, ev.winMoney);

			ev.RaceEnded(true);

			Assert.NotSame(ev, region.eventActivity);
			Assert.True(region.eventActivity.onCooldown);
			Assert.InRange(region.eventActivity.cooldownTime, 3 * 3600 - 5, 3 * 3600);
		}

		[Fact]
		public void ChestSlotFillsOpensWithTimerAndBoosts()
		{
			DB.Events.Manager.Init();
			Chest.Load(new Dictionary<string, object>());
			ChestSlot slot = Chest.GetSlotState(0);
			Assert.Equal(ChestSlotState.empty, slot.state);

			new DB.Cards.ChestRandomCard(1).GetBonus(DB.Cards.CardSource.race);
			Assert.Equal(ChestSlotState.full, slot.state);

			slot.BeginOpening();
			Assert.Equal(ChestSlotState.openning, slot.state);
			Assert.False(Chest.OpeningAllow());
			int delay = slot.openingDelay;
			Assert.InRange(delay, slot.chest.GetOpeningTime() - 5, slot.chest.GetOpeningTime());
			Assert.Equal((delay + 359) / 360, slot.openingPrice);

			slot.AdvTimeBonus();
			Assert.InRange(slot.openingDelay, delay - 1800 - 5, delay - 1800);

			slot.ForcedOpen();
			Assert.Equal(ChestSlotState.opened, slot.state);
			Assert.True(Chest.ActionAvailable());
		}

		[Fact]
		public void OpeningTimerThatRanOutWhileAwayOpensTheChest()
		{
			DB.Events.Manager.Init();
			var slotJSON = new Dictionary<string, object>
			{
				{ "type", (int)ChestType.medium }, { "seed", 7 }, { "tier", 2 },
				{ "state", (int)ChestSlotState.openning }, { "time", LanteTra.Application.localTime - 1 }
			};
			Chest.Load(new Dictionary<string, object> { { "slots", new List<object> { slotJSON } } });

			Chest.Update();

			Assert.Equal(ChestSlotState.opened, Chest.GetSlotState(0).state);
			Assert.Equal(ChestSlotState.empty, Chest.GetSlotState(1).state);
		}

		class RecordedScreen : RewardAction
		{
			readonly List<string> log;
			readonly string name;
			readonly Action during;

			public RecordedScreen(List<string> log, string name, Action during = null)
			{
				this.log = log;
				this.name = name;
				this.during = during;
			}

			protected override void Execute(Action onComplited, LanteTra.UI.Element parentElement)
			{
				base.Execute(onComplited, parentElement);
				log.Add(name);
				if (during != null) { during(); }
				Complited();
			}
		}

		[Fact]
		public void RewardQueueShowsScreensInOrderAndAddedToBeginComesNext()
		{
			var log = new List<string>();
			RewardAction.EnableRewards();
			Assert.True(RewardAction.rewardAvailable);
			RewardAction.EnqueueRewards(new RecordedScreen(log, "result"));
			RewardAction.EnqueueRewards(new RecordedScreen(log, "rewards", () => RewardAction.AddRewardToBegin(new RecordedScreen(log, "levelUp"))));
			RewardAction.EnqueueRewards(new RecordedScreen(log, "cards"));

			RewardAction.ExecuteRewards(new LanteTra.UI.Element(), () => { log.Add("end"); RewardAction.DesableRewards(); });

			Assert.Equal(new[] { "result", "rewards", "levelUp", "cards", "end" }, log);
			Assert.False(RewardAction.rewardAvailable);
		}
	}
}
