/*
 * Guides the player through choosing boosters for a boss race and completes after a boss win. When
 * a boss race window opens, it unlocks boosters, disables Start and escape, and uses a hint to
 * point first at the car booster slot, then at the character slot; Start is enabled only after
 * both are chosen. Inside each booster picker it marks one required booster and keeps OK disabled
 * until that booster is picked. In boss races it lowers the power of the race member at index 1. A
 * win sets the boosters flag and waits for the map to show a crafting dialog that completes the
 * quest, while a loss increments both required boosters.
 */
using System.Collections.Generic;
using DB.Boosters;
using DB.GUI;
using DB.GUI.CityMap;
using DB.GUI.Tutorial;
using DB.Physic.Car.Modificators;
using DB.Progress.MetaData;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using DB.Activty;
using DB.Cars;
using DB.Environments;
using DB.Events;
using DB.GUI.Controllers;
using DB.GUI.Garage.Tuning;

namespace DB.Progress.Quests.Training
{
	public class FirstBoss_2:HiddenQuest
	{
		GloabelTrainingScript mainScenario;

		/// <summary>
		/// Hint placed in the race window; its text moves from the car step to the character step,
		/// and it is removed once a character booster is picked.
		/// </summary>
		InfoWindow infoWindow;

		/// <summary>
		/// Set only when the opened window is a boss race window; the slot handlers read it.
		/// </summary>
		BeginBossRaceWindows window;
		
		/// <summary>
		/// The booster the picker must select; the onBoosterSelect handler compares against it by
		/// reference.
		/// </summary>
		Booster targetBooster;
		
		public FirstBoss_2() : base(QuestID.training_FirstBoss_2)
		{}

		public override void Init()
		{
			base.Init();

			Manager.onRaceBagin += RaceBegin;
			Manager.onRaceEnded += RaceEnded;
			Manager.onMapRaceWindowOpened += RaceWindowOpened;
			mainScenario = Quest.GetExisting<GloabelTrainingScript>();
		}

		void RaceWindowOpened(MapView_RaceWindowOpened evnt)
		{
			// The as-cast yields null for any other window type, so only boss race windows get
			// this tutorial.
			window = evnt.window as BeginBossRaceWindows;

			if(window==null)
				return;

			window.UnlockBoosters();
			window.DisableStartButton();

			infoWindow = new InfoWindow();
			infoWindow.Style("top:0.34sh;center:-0.12sh;").AppendTo(window.container);
			infoWindow.SetText(Localization.GetString("training.boosters.selectCarBooster"),0.7f);
			infoWindow.SetArrow(ArrowSide.top).StartArrawAnimation();

			window.booster_car.onBoosterChanged += CarBoosterSelect;
			window.booster_pers.onBoosterChanged += CharacterBoosterSelect;
			
			// The character slot ignores input until a car booster is chosen, which forces the car
			// step first.
			window.booster_pers.IgnoreEvents(true);

			window.booster_car.onBoosterWindowTogled += BoosterWindowOpened;
			window.booster_pers.onBoosterWindowTogled += BoosterWindowOpened;

			// An escape action that returns false blocks backing out of the window; it is popped
			// when the activity starts.
			Environment.current.PushEscapeAction(() => false);
			window.onActivityStarted += () =>
			                            {
				                            Environment.current.PopEscapeAction();
			                            };
		}

		void BoosterWindowOpened(bool opened)
		{
			// Only the opening of a picker is handled; closing does nothing.
			if (opened)
			{
				InfoWindow boosterInfoWindow = null;
				boosterInfoWindow = new InfoWindow();
				boosterInfoWindow.Style("center:0px;top:-0.15sh;");
				boosterInfoWindow.SetText(Localization.GetString("training.boosters.selectBooster"),0.7f);
				boosterInfoWindow.SetArrow(ArrowSide.bottom).StartArrawAnimation();
				
				var window = BoosterSelectWindow.current;
				foreach (var icon in window.boostersIcons)
				{
					if (icon.booster == null)
						continue;
					
					// The required id depends on the picker's target: pers_shifting_T2 for the
					// character picker, car_sport_fuel_T3 for any other target. If no icon
					// matches, targetBooster keeps its previous value and the hint is not attached
					// to an icon.
					var requiredId = (window.target == BoosterTarget.character) ? BoosterId.pers_shifting_T2:BoosterId.car_sport_fuel_T3;
					
					if (icon.booster.id == requiredId)
					{
						targetBooster = icon.booster;
						boosterInfoWindow.AppendTo(icon);
						break;
					}
				}
				boosterInfoWindow.SetOuter(BoosterSelectWindow.current.root);
				
				window.DisableOKButton(true);
				// Picking the target enables OK and fades the hint out, and any other pick
				// disables OK and fades it back in. A new handler is attached each time a picker
				// opens.
				window.onBoosterSelect += (bst) =>
				                          {
					                          if (bst == targetBooster)
					                          {
						                          window.DisableOKButton(false);
						                          boosterInfoWindow.FadeOutRecursively(0.2f);
					                          }
					                          else
					                          {
						                          window.DisableOKButton(true);
						                          boosterInfoWindow.FadeInRecursively(0.2f);
					                          }
				                          };
			}
		}
		
		void CarBoosterSelect(Booster booster)
		{
			if (booster != null)
			{
				// Swaps which slot takes input, then changes the hint text and slides it with a
				// 0.2 s Center animation.
				window.booster_car.IgnoreEvents(true);
				window.booster_pers.IgnoreEvents(false);

                var animator = infoWindow.SetText(Localization.GetString("training.boosters.selectCharBooster"),0.7f);
                
                animator.Animate(0.2f, new KeyFrame[]
			    {
                    new Center(0.099f),
			    });
			}
		}
		
		void CharacterBoosterSelect(Booster booster)
		{
			if (booster != null)
			{
				// Last step: freeze the character slot, drop the hint and allow the race to start.
				window.booster_pers.IgnoreEvents(true);
				infoWindow.Remove();
				window.EnableStartButton();
			}
		}

		void RaceBegin(Race_Begin evnt)
		{
			if(!(evnt.race.activity is Activity_Boss))
				return;

			// A 0.9 multiplier cuts the power of the race member at index 1 by 10 % in boss races.
			evnt.race.members[1].physic.AddModificator(new PowerMultyplicator(0.9f));
		}
		
		void RaceEnded(Race_Ending evnt)
		{
			if (!(evnt.race.activity is Activity_Boss))
				return;

			if (evnt.state.winner)
			{
				// The map dialog is armed only after a win, and its handler unsubscribes itself on
				// the first map event.
				Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
				GameProgress.SetFlag(ProgressFlag.boostersUseAvailable);
			}
			else
			{
				// After a loss, each of the two boosters the tutorial requires is incremented.
				Booster.GetBooster(BoosterId.car_sport_fuel_T3).Increment();
				Booster.GetBooster(BoosterId.pers_shifting_T2).Increment();
			}
		}
		
		void OnEnvironmentStateChanged(Environment_StateChanged evnt)
		{
			if (!(evnt.environment is MapViewNew))
				return;
			
			// Unsubscribing first ensures the crafting dialog opens at most once.
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
			
			DialogWindow dialog = null;
			float time = Time.realtimeSinceStartup;
			dialog = new DialogWindow("training/firstCrafting.init",() =>
			                                                        {
				                                                        // Opens no sooner than 0.8 s after the map event;
				                                                        // closing it completes the quest and then pops the
				                                                        // environment.
				                                                        float delay = 0.8f - (Time.realtimeSinceStartup - time);
				                                                        dialog.BindEvents((n)=>
				                                                        {
					                                                        Complite();
                                                                            Environment.PopEnvironment();
				                                                        },null);
				
				                                                        if(delay<=0)
					                                                        dialog.Start();
				                                                        else
					                                                        new Timer(delay, dialog.Start, "FirstBoss_2.EndingDialog");
			                                                        });
		}

		/// <summary>
		/// Completion adds the crafting training quest and records a milestone.
		/// </summary>
		public override void Complite()
		{
			base.Complite();
			
			Quest.AddQuest(QuestID.training_FirstCrafting);
			GameMetaData.milestones.Reach("First Boss Defeated");
		}

		protected override void Remove()
		{
			base.Remove();
			
			Manager.onRaceBagin -= RaceBegin;
			Manager.onRaceEnded -= RaceEnded;
			Manager.onMapRaceWindowOpened -= RaceWindowOpened;
			// Also removes the environment handler, which is still attached if the quest ends
			// between a win and the next map event.
			Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
		}
		
	}
}
