using System;
using System.Collections.Generic;
using Xunit;
using DB.Activty;
using DB.Chest;

namespace Game.Tests
{
	public class RulesTests
	{
		// the game started on a new device (DevTools, Localization, the events), as the rules below run in it
		static void StartGame()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => GameRun.Current<DB.Environments.Races.Drag>() != null));
		}

		[Fact]
		public void ChestSlotFillsOpensWithTimerAndBoosts()
		{
			StartGame();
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
			StartGame();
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
			StartGame();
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
