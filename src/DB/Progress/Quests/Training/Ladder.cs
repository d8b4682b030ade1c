/*
 * Runs the ladder tutorial step. When the region map is prepared, it finds the ladder icon. If the
 * ladder kind is still locked in GloabelTrainingScript, an intro dialog plays and closing it
 * unlocks and highlights the icon; otherwise this happens at once. Until the map has been shown,
 * entering the owner garage shows a hint pointing at the bottom bar. A lost race at ladder level 1
 * or higher queues an ending dialog for the next map scene-ready state. Closing that dialog
 * completes the quest, which fades the ladder icon, points at the back button and adds four
 * quests.
 */
using DB.Activty;
using DB.Environments;
using DB.Events;
using DB.GUI;
using DB.GUI.CityMap;
using DB.GUI.Controllers;
using DB.GUI.Garage;
using DB.GUI.Tutorial;
using LanteTra;
using LanteTra.Common;
using System;
using System.Collections.Generic;

namespace DB.Progress.Quests.Training
{
	public class Ladder : HiddenQuest
	{
		private DialogWindow dialog_Garage;
		/// <summary>
		/// Set by a loss at ladder level 1 or above, and read when the map scene becomes ready.
		/// </summary>
		private bool needShowLoseDialog;
		private InfoWindow infoWindow;
		private List<ActivitiIcon> iconsList;
		private ActivitiIcon ladderIcon;
		/// <summary>
		/// Persisted as "showed"; once true, entering the garage no longer shows the race hint.
		/// </summary>
		private bool mapShowed;
		
		public Ladder() : base (QuestID.training_LadderRace)
		{
		}

		public override void Init()
		{
			base.Init();
			Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
			Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			Manager.onRaceEnded += RaceEnded;
		}

		private void RaceEnded(Race_Ending evnt)
		{
			if (!evnt.state.winner)
			{
				Region region = Region.Get(0);
				// Losses at level 0 queue nothing; for example, losing at currentLadderLevel 2
				// queues the ending dialog.
				if (region.currentLadderLevel >= 1)
				{
					needShowLoseDialog = true;
					MetaData.GameMetaData.milestones.Reach("First Ladder Lose");
				}
			}
			else
			{
				Region region = Region.Get(0);
				if (region.currentLadderLevel == 0)
				{
					MetaData.GameMetaData.milestones.Reach("First Ladder Win");
				}
			}
		}

		private void RegionMapPrepareToShow(MapView_RegionPrepareToShow evnt)
		{
			var icons = MapView.current.currentIconList;
			for (int i = icons.Count, j = 0; j < i; j++)
			{
				ActivitiIcon icon = icons[j];
				// If several icons are ladders, the last one in the list is kept.
				if (icon.activity is Activity_Ladder)
				{
					ladderIcon = icon;
				}
			}
			iconsList = icons;

			var tscript = Quest.GetExisting<GloabelTrainingScript>();
			if (!tscript.IsRaceAvailable(GloabelTrainingScript.ActivityType.ladder))
			{
				InitDialogs();
			}
			else
			{
				ShowLadderIcon();
			}
		}

		private void OnEnvironmentStateChanged(Environment_StateChanged evnt)
		{
			if (evnt.environment is MapViewNew)
			{
				mapShowed = true;
				// Any garage hint is removed on every state change of the map environment.
				if (infoWindow != null && !infoWindow.removed)
					infoWindow.Remove();

				if (evnt.state == Environment_State.sceneReady && needShowLoseDialog)
				{
					float time = UnityEngine.Time.realtimeSinceStartup;

					dialog_Garage = new DialogWindow("training/training.ladder.ending", delegate
					{
						// Starts the dialog no sooner than 0.6 s of real time after the
						// scene-ready event, e.g. after a 0.2 s load the timer waits 0.4 s.
						var p2 = 0.6f - (UnityEngine.Time.realtimeSinceStartup - time);
						dialog_Garage.BindEvents(DialogEndedClosed, null);
						if (p2 <= 0)
							dialog_Garage.Start();
						else
							new Timer(p2, dialog_Garage.Start, "Training_Ladder.dialog_N1");
					});
				}
				
			}
			else if (evnt.environment is DB.Environments.OwnerGarage && !mapShowed)
			{
				ShowRaceBeginHelp();
			}
		}

		private void ShowRaceBeginHelp()
		{
			if (infoWindow != null && !infoWindow.removed)
				infoWindow.Remove();

			infoWindow = new InfoWindow();
			infoWindow.Style("bottom:0.25sh;center:0.54sh;");
			infoWindow.SetText(
				Localization.GetString("training.firstRace.tapBottomIcon"), 0.7f
				);
			infoWindow.SetArrow(ArrowSide.bottom, ArrowPosition.middle).StartArrawAnimation();

			// Only the seventh flag is true; the other six are false while the hint is shown.
			BottomBar.current.EnableButtons(false, false, false, false, false, false, true);
		}

		private void InitDialogs()
		{
			float time = UnityEngine.Time.realtimeSinceStartup;
			dialog_Garage = new DialogWindow("training/training.ladder.intro", delegate
			{
				var p2 = 0.6f - (UnityEngine.Time.realtimeSinceStartup - time);
				dialog_Garage.BindEvents(DialogClosed, null);
				if (p2 <= 0)
					dialog_Garage.Start();
				else
					new Timer(p2, dialog_Garage.Start, "Training_Ladder.dialog_N2");
			});
		}

		private void DialogClosed(int exitCode)
		{
			// Any exit code unlocks and highlights the ladder.
			ShowLadderIcon();
		}

		private void DialogEndedClosed(int exitCode)
		{
			Complite();
		}

		public override void Complite()
		{
			base.Complite();
			
			// Relies on ladderIcon having been found by RegionMapPrepareToShow.
			ladderIcon.FadeOutRecursively(0.3f);
			infoWindow = new InfoWindow();
			infoWindow.Style("top:0.17sh;left:0.02sh;");
			infoWindow.SetText(
				Localization.GetString("training.ladder.backButton"), 0.7f
				);
			infoWindow.SetArrow(ArrowSide.top, ArrowPosition.begin).StartArrawAnimation();
		
			Quest.AddQuest(QuestID.region_1_RandomWin_1);
			Quest.AddQuest(QuestID.region_1_DragTime_1);
			Quest.AddQuest(QuestID.region_1_CarStyling);
			Quest.AddQuest(QuestID.training_FirstQuest);
		}

		private void ShowLadderIcon()
		{
			var tscript = Quest.GetExisting<GloabelTrainingScript>();
			tscript.UnlockActivity(GloabelTrainingScript.ActivityType.ladder);
			ladderIcon.SetHighlightMark();
		}

		override protected void Remove()
		{
			base.Remove();
			Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			Manager.onRaceEnded -= RaceEnded;
		}

		public override void ParceJSON(Dictionary<string, object> json)
		{
			base.ParceJSON(json);
			mapShowed = json.GetInt("showed", 0) != 0;
		}

		protected override void ToJSON(System.Text.StringBuilder stream)
		{
			base.ToJSON(stream);
			// The key must match the one read in ParceJSON.
			stream.Append(",\"showed\":").Append(mapShowed ?  1 : 0);
		}
	}
}
