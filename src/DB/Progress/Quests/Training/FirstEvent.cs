/*
 * Introduces event races on the map. When the map scene is ready and events are still locked, an
 * intro dialog unlocks them and installs a fixed swap activity. Once events are unlocked, each
 * region preparation puts that activity into the event icon. Ending that race rerolls region 0's
 * event, records a milestone and queues an ending dialog for when the map environment is removed.
 * Closing the ending dialog starts a rate request and completes the quest.
 */
using System;
using System.Runtime;
using System.Security.Authentication;
using DB.Activty;
using DB.Cards;
using DB.Environments;
using DB.Events;
using DB.GUI;
using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.Progress.MetaData;
using LanteTra;
using UnityEngine;

namespace DB.Progress.Quests.Training
{
	public class FirstEvent:HiddenQuest
	{
		GloabelTrainingScript mainScenario;
		EventActivityIcon eventIcon;
		/// <summary>
		/// Armed by RaceEnded for either result and cleared before the ending dialog opens.
		/// </summary>
		bool needShowloseDialog;
		
		public FirstEvent() : base(QuestID.training_FirstEvent)
		{}

		public override void Init()
		{
			base.Init();

			Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
			Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			mainScenario = Quest.GetExisting<GloabelTrainingScript>();
		}

		void RegionMapPrepareToShow(MapView_RegionPrepareToShow evnt)
		{
			var icons = MapView.current.currentIconList;
			for (int k = icons.Count, i = 0; i < k; i++)
			{
				var icon = icons[i];
				// Keeps the last event icon in the list as the target for the scripted activity.
				if (icon is EventActivityIcon)
				{
					eventIcon = icon as EventActivityIcon;
				}	
			}

			// Once events are unlocked, each region preparation applies the scripted activity
			// again.
			if (mainScenario.IsRaceAvailable(GloabelTrainingScript.ActivityType.events))
				OverrideEventActivity();
		}
		
		void OnEnvironmentStateChanged(Environment_StateChanged evnt)
		{
			if(!(evnt.environment is MapViewNew))
				return;
			
			if(evnt.state == Environment_State.sceneReady && !mainScenario.IsRaceAvailable(GloabelTrainingScript.ActivityType.events))
				ShowIntroDialog();
			
			if(evnt.state == Environment_State.removed && needShowloseDialog)
			{
				needShowloseDialog = false;
				ShowWinDialog();
			}
		}

		void ShowIntroDialog()
		{
			DialogWindow dialog = null;
			float time = Time.realtimeSinceStartup;
			dialog = new DialogWindow("training/firstEvent.Intro",() =>
			{
				// The intro uses a 0.6 s minimum delay, while the ending dialog uses 0.8 s.
				float delay = 0.6f - (Time.realtimeSinceStartup - time);
				
				dialog.BindEvents((n)=>
				{
					mainScenario.UnlockActivity(GloabelTrainingScript.ActivityType.events);
					OverrideEventActivity();
				},null);
				
				if(delay<=0)
					dialog.Start();
				else
					new Timer(delay, dialog.Start, "FirstEvent.ShowIntroDialog");
			});
		}
		
		void ShowWinDialog()
		{
			DialogWindow dialog = null;
			float time = Time.realtimeSinceStartup;
			dialog = new DialogWindow("training/firstEvent.Ending",() =>
			{
				float delay = 0.8f - (Time.realtimeSinceStartup - time);
				
				dialog.BindEvents((n)=>
				{
					// Stores the request time and in-progress state before the rate window opens.
					GameMetaData.rateGame.lastRateRequest = Statistics.ingameTime;
					GameMetaData.rateGame.state = RateState.inProgress;

					new GUI.Popup.RateUsWindow();
					
					Complite();
				},null);
				
				if(delay<=0)
					dialog.Start();
				else
					new Timer(delay, dialog.Start, "FirstEvent.ShowLoseDialog");
			});
		}

		Activity_Event_Swap swapActivity;
		void OverrideEventActivity()
		{
			// The activity is built once and reused, so its seed, cards and race-end handler stay
			// the same on every later call.
			if (swapActivity == null)
			{
				swapActivity = new Activity_Event_Swap();
				swapActivity.randomSeed = LanteTra.Tools.Unity.Common.GenerateRandomSeed();
				swapActivity.cardsAreRandom = false;
				swapActivity.bonusCards = new BonusCard[]
				                          {
					                          new ExpaCard(70),
					                          new SilverCard(3000),
					                          new BoosterCard(Boosters.BoosterId.economy_card_T2, 2),
				                          };
				swapActivity.opponentCar.path = "carsInstance/region/a/script/first.swap.opponent";
				swapActivity.playerCar.path = "carsInstance/region/a/script/first.swap.player";
				// Win and loss give the same 2000 money and 30 experience.
				swapActivity.looseMoney = 2000;
				swapActivity.winMoney = 2000;
				swapActivity.winExpa = 30;
				swapActivity.looseExpa = 30;
				swapActivity.onRaceEnded += RaceEnded;
			}
			// The activity is applied only if an event icon was captured and has not been removed.
			if(eventIcon!=null && !eventIcon.removed)
			{
				eventIcon.Show();
				eventIcon.SetActivity(swapActivity);
			}
		}

		void RaceEnded(bool win)
		{
			// Runs for either result; the win flag is not read.
			Region.Get(0).RerollEventActivity();
			needShowloseDialog = true;
			GameMetaData.milestones.Reach("First Event Race Win");
		}

		public override void Complite()
		{
			base.Complite();
		}

		protected override void Remove()
		{
			base.Remove();
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
		}
	}
}
