/*
 * Runs a hidden training step for the first boss race. When the map scene is ready and the boss
 * activity is still locked in the global training scenario, it shows an intro dialog, and closing
 * that dialog unlocks the boss. During any boss race it raises the power of the race member at
 * index 1. If a boss race is lost while the free-chest flag is unset, it sets that flag and queues
 * a lose dialog. The queued dialog appears when the map environment is removed, and closing it
 * pops the environment and completes the quest.
 */
using System.Collections.Generic;
using System.Linq;
using LanteTra;
using System.Runtime;
using System.Security.Authentication;
using DB.Activty;
using DB.Boosters;
using DB.Cars;
using DB.Environments;
using DB.Events;
using DB.GUI;
using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.GUI.Garage.Tuning;
using DB.Progress;
using DB.Progress.MetaData;
using UnityEngine;

namespace DB.Progress.Quests.Training
{
	public class FirstBoss:HiddenQuest
	{
		/// <summary>
		/// Looked up once in Init; every handler below assumes it is present.
		/// </summary>
		GloabelTrainingScript mainScenario;
		ActivitiIcon bossIcon;
		/// <summary>
		/// Set by RaceEnded on a qualifying loss and cleared just before the lose dialog opens, so
		/// each loss shows the dialog once.
		/// </summary>
		bool needShowloseDialog;
		
		public FirstBoss() : base(QuestID.training_FirstBoss)
		{}

		public override void Init()
		{
			base.Init();

			Manager.onEnvironmentStateChanged+=OnEnvironmentStateChanged;
			Manager.onMapRegionPrepareToShow+=RegionMapPrepareToShow;
			Manager.onRaceBagin += Racebegin;
			Manager.onRaceEnded += RaceEnded;
			mainScenario = Quest.GetExisting<GloabelTrainingScript>();
		}

		/// <summary>
		/// Scans the current icon list and keeps the last icon whose activity is a boss.
		/// </summary>
		void RegionMapPrepareToShow(MapView_RegionPrepareToShow evnt)
		{
			var icons = MapView.current.currentIconList;
			for (int k = icons.Count, i = 0; i < k; i++)
			{
				var icon = icons[i];
				if (icon.activity is Activity_Boss)
				{
					bossIcon = icon;
				}
			}
		}
		
		void OnEnvironmentStateChanged(Environment_StateChanged evnt)
		{
			if(!(evnt.environment is MapViewNew))
				return;
			
			if(evnt.state == Environment_State.sceneReady && !mainScenario.IsRaceAvailable(GloabelTrainingScript.ActivityType.boss))
				ShowIntroDialog();
			
			if(evnt.state == Environment_State.removed && needShowloseDialog)
			{
				needShowloseDialog = false;
				ShowLoseDialog();
			}
		}

		void ShowIntroDialog()
		{
			DialogWindow dialog = null;
			float time = Time.realtimeSinceStartup;
			dialog = new DialogWindow("training/training.boss.init",() =>
			{
				// The dialog opens no sooner than 0.8 s after this method ran: if loading took 0.3
				// s the timer waits the remaining 0.5 s, and at 1 s or more it starts at once.
				float delay = 0.8f - (Time.realtimeSinceStartup - time);
				
				dialog.BindEvents((n)=>
				{
					mainScenario.UnlockActivity(GloabelTrainingScript.ActivityType.boss);
				},null);
				
				if(delay<=0)
					dialog.Start();
				else
					new Timer(delay, dialog.Start, "FirstBoss.ShowIntroDialog");
			});
		}
		
		void ShowLoseDialog()
		{
			DialogWindow dialog = null;
			float time = Time.realtimeSinceStartup;
			dialog = new DialogWindow("training/training.boss.lose",() =>
			                                                        {
				// Uses the same 0.8 s minimum delay; closing this dialog pops the environment
				// before completing the quest.
				float delay = 0.8f - (Time.realtimeSinceStartup - time);
				
				dialog.BindEvents((n)=>
				{
				    Environment.PopEnvironment();
					Complite();
				},null);
				
				if(delay<=0)
					dialog.Start();
				else
					new Timer(delay, dialog.Start, "FirstBoss.ShowLoseDialog");
			});
		}

		void Racebegin(Race_Begin evnt)
		{
			if(!(evnt.race.activity is Activity_Boss))
				return;
			
			Debug.Log("меняем машину для проёба босса");
			// In boss races only, multiplies the power of the race member at index 1 by 1.02, a 2
			// % gain.
			evnt.race.members[1].physic.AddModificator(new DB.Physic.Car.Modificators.PowerMultyplicator(1.02f));
		}
		
		void RaceEnded(Race_Ending evnt)
		{
			if (!(evnt.race.activity is Activity_Boss))
				return;
			
			// Both conditions are required: a win, or a loss after the flag is already set, leaves
			// the quest untouched.
			if (!GameProgress.GetFlag(ProgressFlag.freeChestAvailable) && !evnt.state.winner)
			{
				Debug.Log("Это проёб боссу!. Открываем сундуки!");
                GameProgress.SetFlag(ProgressFlag.freeChestAvailable);
				needShowloseDialog = true;
			}
		}
		
		/// <summary>
		/// Completion records a milestone and adds the free-chest training quest.
		/// </summary>
		public override void Complite()
		{
			base.Complite();
			
			GameMetaData.milestones.Reach("First Boss lose");
			
			Quest.AddQuest(QuestID.training_FirstFreeChest);
		}

		/// <summary>
		/// Unsubscribes all four handlers that Init added.
		/// </summary>
		protected override void Remove()
		{
			base.Remove();
			
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Manager.onRaceBagin -= Racebegin;
			Manager.onRaceEnded -= RaceEnded;
		}
	}
}
