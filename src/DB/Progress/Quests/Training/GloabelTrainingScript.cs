/*
 * Drives the first region's training flow as a hidden quest. It keeps a bit set of activity kinds
 * the player may see: map icons of locked kinds are hidden, and icons fade in when UnlockActivity
 * adds a kind. Manager events start follow-up quests, scale the power of race member 1 in early
 * boss and ladder races, and swap chest cards in random activities for silver cards until ladder
 * step 5 completes. The quest completes once both the boss and the ladder activities of region 0
 * are finished, checked at Init and after each boss or ladder completion. Its flags round-trip
 * through ToJSON and ParceJSON.
 */
using DB.Activty;
using DB.Cards;
using DB.Events;
using DB.GUI;
using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.Physic.Car.Modificators;
using DB.PremiumShop.Actions;
using LanteTra;
using LanteTra.Common;
using System;
using System.Collections.Generic;

namespace DB.Progress.Quests.Training
{
	public class GloabelTrainingScript : HiddenQuest
	{
		/// <summary>
		/// Bit set of ActivityType flags, where a kind is available when its bit is set; ParceJSON
		/// restores it and UnlockActivity only adds bits.
		/// </summary>
		private ActivityType availableActivity;
		/// <summary>
		/// Icons captured at the last region map preparation; while null, UnlockByType has nothing
		/// to fade in.
		/// </summary>
		private List<ActivitiIcon> iconsList;
		/// <summary>
		/// Set when the upgrade with id 4 first adds training_FirstBoss, so that quest is added
		/// only once while the flag persists.
		/// </summary>
		private bool bossInited;
		/// <summary>
		/// False until ladder step 5 completes; until then RandomRacePreparing replaces chest
		/// cards.
		/// </summary>
		private bool randomChestAvailable;
		private bool bossComplited;
		private bool ladderComplited;

		public GloabelTrainingScript() : base (QuestID.training_GlobalScript)
		{
		}

		public override void Init()
		{
			base.Init();
			// Each handler added here is removed in Remove.
			Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			Manager.onCarUpgradeInstalled += CarUpgradeInstalled;
			Manager.onLadderStepComplited += LadderStepComplited;
			Manager.onBossComplited += BossComplited;
			Manager.onRaceBagin += RaceBegin;
			Manager.onRandomActivityInitialyzing += RandomRacePreparing;

			// Either activity may already be complete when this quest starts or loads, so region 0
			// is read directly and completion is checked at once.
			Region region = Region.Get(0);
			if (region.bossActivity.complited)
				bossComplited = true;
			if (region.ladderActivity.complited)
				ladderComplited = true;

			CheckComplitedState();
		}

		public bool IsRaceAvailable(ActivityType type)
		{
			// True when any bit overlaps, e.g. availableActivity = ladder|random (3) and type =
			// boss (4) gives 3 & 4 = 0, so false.
			return (availableActivity & type) != 0;
		}

		public void UnlockActivity(ActivityType type)
		{
			// An already unlocked kind returns early, so its icons are not faded in twice.
			if ((availableActivity & type) != 0)
				return;

			availableActivity |= type;
			// Only single flags match a case; a combined value such as ladder|boss sets both bits
			// but fades in no icons.
			switch (type)
			{
				case ActivityType.ladder:
					UnlockByType<Activity_Ladder>();
					break;
				case ActivityType.random:
					UnlockByType<Activity_Random>();
					break;
				case ActivityType.events:
					UnlockByType<Activity_Event>();
					break;
				case ActivityType.boss:
					UnlockByType<Activity_Boss>();
					break;
			}
		}

		private void UnlockByType<T>() where T : Activity
		{
			if (iconsList == null)
				return;

			foreach (ActivitiIcon icon in iconsList)
			{
				if (icon.removed)
					continue;

				if (icon.activity is T)
					icon.FadeIn(0.3f, null);
			}
		}

		private void RegionMapPrepareToShow(MapView_RegionPrepareToShow evnt)
		{
			var icons = MapView.current.currentIconList;
			// The count is read once, before the loop starts.
			for (int i = icons.Count, j = 0; j < i; j++)
			{
				ActivitiIcon icon = icons[j];
				ActivityType type;
				if (icon.activity is Activity_Ladder)
					type = ActivityType.ladder;
				else if (icon.activity is Activity_Random)
					type = ActivityType.random;
				else if (icon.activity is Activity_Event)
					type = ActivityType.events;
				else if (icon.activity is Activity_Boss)
					type = ActivityType.boss;
				else
					type = ActivityType.nothing;

				// Icons of unrecognised activity classes are always hidden; known kinds stay
				// hidden until their bit is set.
				if (type == ActivityType.nothing || (availableActivity & type) == 0)
					icon.Hide();
			}
			// Kept so that a later UnlockActivity can fade in the icons hidden here.
			iconsList = icons;
		}

		private void CarUpgradeInstalled(Cars_UpgradeInstalled evnt)
		{
			// Only upgrade ids 2 and 4 cause a training reaction; other ids are ignored.
			switch (evnt.upgrade.id)
			{
				case 2:
					ShowTuningDialog_1();
					break;
				case 4:
					if (!bossInited)
					{
						bossInited = true;
						Quest.AddQuest(QuestID.training_FirstBoss);
					}
					break;
			}
		}

		private void ShowTuningDialog_1()
		{
			float time = UnityEngine.Time.realtimeSinceStartup;
			DialogWindow dialog = null;
			// When the callback runs, the dialog starts no sooner than 1.5 s of real time after
			// this call: if 0.4 s has passed, a 1.1 s timer is used, and if 2 s has passed, it
			// starts at once.
			dialog = new DialogWindow("training/training.baseScript.carUpgrade", delegate
			{
				var p2 = 1.5f - (UnityEngine.Time.realtimeSinceStartup - time);
				// The close handler is empty, so closing this dialog triggers nothing further.
				dialog.BindEvents(delegate (int c) { }, null);
				if (p2 <= 0)
					dialog.Start();
				else
					new Timer(p2, dialog.Start, "GloabelTrainingScript.ShowTuningDialog_1");
			});
		}

		private void RandomRacePreparing(Region_RandomActivityInitialyzing evnt)
		{
			if (randomChestAvailable)
				return;

			// Cards are replaced in place in the activity's own array, so that activity offers a
			// SilverCard(550) wherever a ChestRandomCard was.
			BonusCard[] cards = evnt.activity.bonusCards;
			for (int i = 0; i < cards.Length; i++)
			{
				if (cards[i] is ChestRandomCard)
					cards[i] = new SilverCard(550);
			}
		}

		private void RaceBegin(Race_Begin evnt)
		{
			var race = evnt.race;
			if (race.activity is Activity_Boss)
			{
				Activity_Boss boss = race.activity as Activity_Boss;
				// Balancing applies only at boss progress 2 and 3 and at ladder steps 2 to 8;
				// other stages race unmodified.
				switch (boss.progress_current)
				{
					case 2:
						BalanceOpponent(race, 8, 0.98f, 1.04f);
						break;
					case 3:
						BalanceOpponent(race, 11, 0.935f, 1.01f);
						break;
				}
			}
			else if (race.activity is Activity_Ladder)
			{
				Activity_Ladder ladder = race.activity as Activity_Ladder;
				switch (ladder.currentStep)
				{
					case 2:
						BalanceOpponent(race, 1, 0.95f, 1.1f);
						break;
					case 3:
						BalanceOpponent(race, 2, 0.97f, 1.06f);
						break;
					case 4:
						BalanceOpponent(race, 3, 0.98f, 1.05f);
						break;
					case 5:
						BalanceOpponent(race, 4, 0.98f, 1.05f);
						break;
					case 6:
						BalanceOpponent(race, 7, 0.97f, 1.05f);
						break;
					case 7:
						BalanceOpponent(race, 9, 0.98f, 1.05f);
						break;
					case 8:
						BalanceOpponent(race, 10, 0.98f, 1.05f);
						break;
				}
			}
		}

		/// <summary>
		/// Chooses withUpgrade when GetUpgradeState(upgradeId) is true for the selected car and
		/// withoutUpgrade otherwise, then adds that multiplier to race member 1. For example, boss
		/// progress 3 gives 0.935 with upgrade 11 and 1.01 without it.
		/// </summary>
		private static void BalanceOpponent(DB.Race.Race race, int upgradeId, float withUpgrade, float withoutUpgrade)
		{
			float power = Cars.Car.selected.GetUpgradeState(upgradeId) ? withUpgrade : withoutUpgrade;
			race.members[1].physic.AddModificator(new PowerMultyplicator(power));
		}

		private void LadderStepComplited(Region_LadderStep_Complited evnt)
		{
			UnityEngine.Debug.Log("лестница пройдена " + evnt.complited.currentStep);
			// Step 5 turns off the chest swap, adds two quests and queues the boosters shop
			// action; step 7 adds one quest.
			switch (evnt.complited.currentStep)
			{
				case 5:
					randomChestAvailable = true;
					Quest.AddQuest(QuestID.training_FirstEvent);
					Quest.AddQuest(QuestID.region_1_WinExpert_1);
					ShopAction action = ShopAction.Create(ShopActionID.pack_boosters);
					ShopAction.AddAction(action);
					break;
				case 7:
					Quest.AddQuest(QuestID.region_1_BestStarting_1);
					break;
			}

			// Completion depends on evnt.next being complete, not on the step number.
			if (evnt.next.complited)
			{
				ladderComplited = true;
				CheckComplitedState();
			}
		}

		private void BossComplited(Region_Boss_Complited evnt)
		{
			switch (evnt.complitedBoss.progress_current)
			{
				case 1:
					Quest.AddQuest(QuestID.training_FirstRandomChest);
					break;
				case 2:
					Quest.AddQuest(QuestID.training_LastBoss);
					break;
			}

			// As with the ladder, completion is taken from nextBoss, not from the progress value.
			if (evnt.nextBoss.complited)
			{
				bossComplited = true;
				CheckComplitedState();
			}
		}

		private void CheckComplitedState()
		{
			// Both flags must be set, so whichever of the boss and ladder events comes second
			// completes the quest.
			if (bossComplited && ladderComplited)
				Complite();
		}

		public override void ParceJSON(Dictionary<string, object> json)
		{
			base.ParceJSON(json);
			// Missing keys default to 0, so a save without them starts with no kinds unlocked and
			// every flag false.
			availableActivity = (ActivityType)json.GetInt("act_block", 0);
			bossInited = json.GetInt("bi", 0) != 0;
			randomChestAvailable = json.GetInt("rca", 0) != 0;
			bossComplited = json.GetInt("boss", 0) != 0;
			ladderComplited = json.GetInt("ladder", 0) != 0;
		}

		protected override void ToJSON(System.Text.StringBuilder stream)
		{
			base.ToJSON(stream);
			// Keys and the 0/1 encoding must match ParceJSON; each field begins with a comma
			// because it follows the fields written by the base class.
			stream.Append(",\"act_block\":").Append((int)availableActivity);
			stream.Append(",\"bi\":").Append(bossInited ? 1 : 0);
			stream.Append(",\"rca\":").Append(randomChestAvailable ? 1 : 0);
			stream.Append(",\"boss\":").Append(bossComplited ? 1 : 0);
			stream.Append(",\"ladder\":").Append(ladderComplited ? 1 : 0);
		}

		public override void Complite()
		{
			base.Complite();
		}

		override protected void Remove()
		{
			base.Remove();
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Manager.onCarUpgradeInstalled -= CarUpgradeInstalled;
			Manager.onLadderStepComplited -= LadderStepComplited;
			Manager.onBossComplited -= BossComplited;
			Manager.onRaceBagin -= RaceBegin;
			Manager.onRandomActivityInitialyzing -= RandomRacePreparing;
		}

		/// <summary>
		/// Each value is a distinct power of two, so kinds can be combined in availableActivity.
		/// </summary>
		[Flags]
		public enum ActivityType
		{
			nothing = 0,
			ladder = 1,
			random = 2,
			boss = 4,
			events = 8,
		}
	}
}
