/*
 * Watches boss race results. A lost boss race while the ladder level of region 0 is above 7 sets a
 * pending flag. On the next state change of the map environment, the region finish quest and a car
 * shop action are added, the action window opens 0.8 s later, and this quest completes.
 */
using DB.Activty;
using DB.Environments;
using DB.Events;
using DB.GUI;
using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.GUI.Garage;
using DB.GUI.Tutorial;
using DB.PremiumShop.Actions;
using LanteTra;
using System;
using System.Collections.Generic;

namespace DB.Progress.Quests.Training
{
	public class LastBoss : HiddenQuest
	{
		private bool needShowAction;
		private GloabelTrainingScript mainScenario;
		
		public LastBoss() : base (QuestID.training_LastBoss)
		{
		}

		public override void Init()
		{
			base.Init();
			Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
			Manager.onRaceEnded += RaceEnded;
			mainScenario = Quest.GetExisting<GloabelTrainingScript>();
		}

		private void OnEnvironmentStateChanged(Environment_StateChanged evnt)
		{
			if (!(evnt.environment is MapViewNew))
			{
				return;
			}
			if(needShowAction)
			{
				// Cleared first, so the sequence runs only once per pending flag.
				needShowAction = false;
				Quest.AddQuest(QuestID.region_1_FinishQuest);
				ShopAction action = ShopAction.Create(ShopActionID.cars_gt86);
				ShopAction.AddAction(action);

				// The window opens after Complite has already run, from the timer.
				new Timer(0.8f, delegate
				{
					action.OpenWindow();
				}, "LastBoss.OnEnvironmentStateChanged");
				Complite();
			}
		}

		private void RaceEnded(Race_Ending evnt)
		{
			// Only boss races count; losses in other activities are ignored.
			if (!(evnt.race.activity is Activity_Boss))
			{
				return;
			}
			if (!evnt.state.winner)
			{
				Region region = Region.Get(0);
				int level = region.currentLadderLevel;
				// Level 8 qualifies and level 7 does not.
				if(level > 7)
				{
					needShowAction = true;
				}
			}
		}

		public override void Complite()
		{
			base.Complite();
		}

		override protected void Remove()
		{
			base.Remove();
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Manager.onRaceEnded -= RaceEnded;
		}
	}
}
