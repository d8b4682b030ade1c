/*
 * Hidden training step that walks the player from the owner's garage to a scripted first drag
 * race. On the first garage sceneReady an intro dialog is built, and after it closes a hint points
 * at the bottom bar. On the map view a hint points at the race icon. When a region map is about to
 * show, its icons are hidden and one custom illegal-race icon is added. Tapping that icon opens a
 * tutorial race window whose callback launches the race. The race ending completes the step and
 * adds FirstCar.
 */
using System.Collections.Generic;

using DB.Activty;
using DB.Events;
using DB.GUI;
using DB.GUI.Tutorial;
using DB.Race;
using DB.Race.Drag;
using DB.Race.Scripts.Drag;
using DB.Progress.MetaData;

namespace DB.Progress.Quests.Training
{
	public class FirstRace:HiddenQuest
	{
		DialogWindow dialog_Garage;
		/// <summary>
		/// Stays true after the first InitDialogs call, so later garage sceneReady events go
		/// straight to ShowRaceBeginHelp instead of replaying the intro.
		/// </summary>
		bool dialogInited;

		InfoWindow infoWindow;
		
		public FirstRace():base(QuestID.training_FirstRace)
		{
		}
		
		public override void Init()
		{
			base.Init();
			Manager.onEnvironmentStateChanged+=OnEnvironmentStateChanged;
			Manager.onMapRegionPrepareToShow+=RegionMapPrepareToShow;
			
		}
		
		void RegionMapPrepareToShow (MapView_RegionPrepareToShow evnt)
		{
			
			// Each icon already listed on the map is hidden so only the tutorial race icon can be
			// chosen.
			List<GUI.CityMap.ActivitiIcon> icons=GUI.Controllers.MapView.current.currentIconList;
			for(int i=0,n=icons.Count;i<n;i++)
			{
				icons[i].Hide();
			}
			
			// This Activity only supplies the opponent and rewards shown by the icon and window;
			// BeginRace builds a separate Activity for the race itself.
			Activity illegalActivity=new Activity();
			illegalActivity.opponent=new DriverDescription(LanteTra.Localization.GetString("boss.region_1.stage_4"));
			illegalActivity.opponentCar.prefabID=1;
			
			illegalActivity.winMoney=1000;
			illegalActivity.winExpa=60;
			
			MetaData.GameMetaData.milestones.Reach("First CityMap");
				
			GUI.CityMap.ActivitiIcon icon=new GUI.CityMap.CustomActivitiIcon(evnt.region,illegalActivity,"activity.icon.illegal",
			                                 LanteTra.Localization.GetString("activity.raceType.illegal"),
			                             ()=>{
			                             // On tap, the map hint set in OnEnvironmentStateChanged
			                             // gets a top arrow and is animated to a new spot before
			                             // the tutorial race window opens.
			                             infoWindow.SetArrow(ArrowSide.top,ArrowPosition.middle).Animate(
			                             	0.5f,
			                             	new LanteTra.UI.Animations.Right(0.16f),
			                             	new LanteTra.UI.Animations.Bottom(0.06f));
			                             
			                             new GUI.CityMap.TutorialIllegalRaceWindow(evnt.region,illegalActivity,()=>{
			                                                                       BeginRace();
			                                                                       });
			                             
			                             }).Style("top:0.27sh;center:-0.01sh;") as GUI.CityMap.ActivitiIcon;
			                             	
			GUI.Controllers.MapView.current.AddIcon(icon);
		}
		private void BeginRace()
		{
			
			// Race setup runs after the current update instead of inside the window's callback,
			// and ends by replacing the current environment with the race.
			LanteTra.Application.ExecuteAfterUpdate(()=>{
			                                      Activity illegalQuest=new Activity();
		                                     
			                                      illegalQuest.raceDefinition=RaceDefinition.drag_402;
			                                      illegalQuest.map=Race.MapID.region_1_Illegal;
			                                      
			                                      illegalQuest.opponent=
			                                      	new DriverDescription(LanteTra.Localization.GetString("boss.region_1.stage_4"));
			                                      
			                                      DB.Race.Drag.Drag_Quest rd=new DB.Race.Drag.Drag_Quest(illegalQuest);
			
			                                      // The map is created from the activity's map ID and
			                                      // the tutorial drag script is attached before the
			                                      // Race environment is built from rd.
			                                      rd.raceMap =  Map.Create(illegalQuest.map);
			
			                                      rd.dragScript=new Quest_FirstRace(rd);
			                                      
			                                      illegalQuest.onRaceEnded+=RaceEnded;
			                                      
			                                      illegalQuest.winMoney=1000;
			                                      illegalQuest.winExpa=50;
			                                      
			                                      LanteTra.UI.SoundManager.ReleaseSharedListener();
			                                      
			                                      Environments.Race rc= Environments.Race.Create(rd);
			                                      LanteTra.Environment.ReplaceEnvironment(rc);
			                                      });
		}

		/// <summary>
		/// The win flag is ignored; completion, the milestone, the race partition flag and the
		/// FirstCar quest follow whatever the outcome.
		/// </summary>
		void RaceEnded (bool win)
		{
			Complite();
			MetaData.GameMetaData.milestones.Reach("Hung Feng Defeated");
			GameProgress.SetFlag(ProgressFlag.partition_available_race);
			Quest.AddQuest(new FirstCar());
		}
		
		
		private void InitDialogs()
		{
			float time=UnityEngine.Time.realtimeSinceStartup;
			dialogInited=true;
			
			dialog_Garage=new DialogWindow("training/firstRace.intro",()=>{
			                               
			                               // The intro starts no sooner than 0.7 s after
			                               // InitDialogs; if 0.2 s has elapsed, a 0.5 s timer
			                               // starts it.
			                               float timeRest=0.7f-(UnityEngine.Time.realtimeSinceStartup - time);
			                               dialog_Garage.BindEvents(Dialog_Garage_Closed,null);
			                               if(timeRest<=0)
			                               	dialog_Garage.Start();
			                               	else
			                               new LanteTra.Timer(timeRest,dialog_Garage.Start,"Training_FirstRace.dialog_N1");
			                               
			                               });
			
		}
		private void  Dialog_Garage_Closed(int exitCode)
		{
			ShowRaceBeginHelp();
		}
		private void ShowRaceBeginHelp()
		{
			// The removed flag is checked so a window already taken down is not removed a second
			// time.
			if(infoWindow!=null&&!infoWindow.removed)
				infoWindow.Remove();
			
			infoWindow=((InfoWindow) new InfoWindow()
				.Style("bottom:0.25sh;center:0.54sh;"))
					.SetText(LanteTra.Localization.GetString("training.firstRace.tapBottomIcon"),0.7f)
						.SetArrow(ArrowSide.bottom,ArrowPosition.middle).StartArrawAnimation();
			
			// Only the last of the seven flags is true, so a single bottom bar button stays
			// enabled for the player to tap.
			GUI.Garage.BottomBar.current.EnableButtons(false,false,false,false,false,false,true);
		}
		
		
		void OnEnvironmentStateChanged (Events.Environment_StateChanged evnt)
		{
			if(evnt.environment is Environments.OwnerGarage)
			{
				if(evnt.state==LanteTra.Environment_State.sceneReady)
				{
					if(!dialogInited)
						InitDialogs();
					else
						ShowRaceBeginHelp();
					

				}

			}
			else if(evnt.environment is Environments.MapViewNew)
			{
				if(evnt.state==LanteTra.Environment_State.sceneReady)
				{
					
					if(infoWindow!=null)
					{
						infoWindow.Remove();
					}
					
					infoWindow=((InfoWindow)new InfoWindow()
						.Style("top:0.33sh;center:-0.28sh;"))
							.SetText(LanteTra.Localization.GetString("training.firstRace.raceIconTap"),0.7f)
								.SetArrow(ArrowSide.right,ArrowPosition.middle).StartArrawAnimation();
					
				}
			}
		}
		
		protected override void Remove()
		{
			base.Remove();
			Manager.onEnvironmentStateChanged-=OnEnvironmentStateChanged;
			Manager.onMapRegionPrepareToShow-=RegionMapPrepareToShow;
			if(infoWindow!=null&&!infoWindow.removed)
				infoWindow.Remove();

		}
	}
}
