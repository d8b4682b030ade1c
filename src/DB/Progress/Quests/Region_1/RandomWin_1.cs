/*
 * Scripts the first random-race quest around one WinRandom step, whose correntCount (0 to 3)
 * decides how each random race is set up. Init subscribes the handlers that do this work. They
 * highlight random-activity map icons until the count rises, plant a set bonus card in one of the
 * first three slots, and give race member 1 a PowerAndGripBonus modifier. They also force which
 * card the player draws after the race. On finish it adds the region 1 tire heating quest, grants
 * tank, impeller and clamp if still unopened, and arms a dialog for when the map scene is next
 * ready.
 */
using System;
using DB.Activty;
using DB.Cards;
using DB.GUI.Race.RaceEnded;
using DB.Progress.Collections;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using DB.Environments;
using DB.Progress.Quests.Steps;
using DB.GUI;

namespace DB.Progress.Quests.Region_1
{
	public class RandomWin_1 : VisibleQuest
	{
		/// <summary>
		/// Kept as a field because the event handlers read its correntCount to choose per-race
		/// behaviour.
		/// </summary>
		private WinRandom	raceWinStep;

		public		RandomWin_1()
			: base (QuestID.region_1_RandomWin_1, QuestType.important)
		{
			SetName("quest.name.region_1.randomWin_1");

			raceWinStep    = new WinRandom(this, 4, -1);
			SetSteps(new QuestStep[] { raceWinStep });
			SetReward(new ProgressReward[] { new Resources(ResourceID.filter), new Resources(ResourceID.bolt), new Fuel(5)});
		}

		public override void BeginExecution()
		{
			GoToCitymap();
		}

		public override void AfterCreate()
		{
			base.AfterCreate();
			Region.Get(0).RerollRandomActivity();
		}

		public override string iconName
		{
			get
			{
				return "race";
			}
		}

		public override void Complite()
		{
			base.Complite();

			DB.Progress.MetaData.GameMetaData.milestones.Reach("First Quest Complited");
		}

		public override void Finish()
		{
			base.Finish();

			Quest.AddQuest(QuestID.region_1_TireHeating_1);
			
			{
				// Each resource still unopened is granted once from the quest and logged as a
				// CRITICAL metric. These are the same resources the planted bonus cards hand out
				// at counts 0, 1 and 3.
				ResourceID[] rarities = { ResourceID.tank, ResourceID.impeller, ResourceID.clamp };

				foreach (var rarity in rarities)
				{
					var resource = Resource.GetResource(rarity);

					if (!resource.opened)
					{
                        Metrics.LogEvent("CRITICAL", new MetricEventParam("resource_not_gived", "res_" + resource.id));
						resource.AddCount(1, ResourceSource.quest);
					}
				}
			}

			// Consumed by OnEnvironmentStateChanged, so the completion dialog waits until the map
			// view reports sceneReady.
			needShowWinDialog = true;
		}

		public override void Init()
		{
			base.Init();
			Events.Manager.onMapRegionPrepareToShow += RegionMapPrepareToShow;
			Events.Manager.onRandomActivityInitialyzing += RandomActivityPrepare;
			Events.Manager.onRaceBagin += BeginRace;
			Events.Manager.onRacePlayerPrepare += RacePlayerPrepare;
			Events.Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
		}

		/// <summary>
		/// Set in Finish and cleared as soon as the dialog is built, so the dialog is created once
		/// per quest instance.
		/// </summary>
		bool needShowWinDialog;

		void OnEnvironmentStateChanged(Events.Environment_StateChanged evnt)
		{
			if ((evnt.environment is MapViewNew))
			{
				if (evnt.state == LanteTra.Environment_State.sceneReady && needShowWinDialog)
				{
					needShowWinDialog = false;

					DialogWindow dialog = null;

					// Real time at creation, used to keep the dialog from starting before 0.6 s
					// have passed.
					var time = UnityEngine.Time.realtimeSinceStartup;

					dialog = new DialogWindow("training/training.firstQuest.complited" 
						, () =>
						{
							// Remaining wait. If the callback runs 0.2 s after creation, timer_dt
							// is 0.4 and a Timer starts the dialog then. At 0.6 s or later it
							// starts at once.
							var timer_dt = 0.6f - (UnityEngine.Time.realtimeSinceStartup - time);

							dialog.BindEvents(v => { }, null);

							 if (timer_dt <= 0)
									dialog.Start();
								else
									new LanteTra.Timer(timer_dt, dialog.Start, "RandomWin_1.OnEnvironmentStateChanged");	
						});
				}
			}
		}

		void RegionMapPrepareToShow (Events.MapView_RegionPrepareToShow evnt)
		{
			// Highlighting happens only while the step's count is still zero.
			if (raceWinStep.correntCount > 0)
				return;

			var list = GUI.Controllers.MapView.current.currentIconList;

			foreach (var icon in list)
			{
				if (icon.activity is Activity_Random)
				{
					icon.SetHighlightMark();
				}
			}
		}

		void RandomActivityPrepare(Events.Region_RandomActivityInitialyzing evnt)
		{
			if ((evnt.region is DB.Activty.Region_A) == false)
				return;

			var cards = evnt.activity.bonusCards;
			// Unity's integer Range excludes the upper bound, so index is 0, 1 or 2.
			var index = UnityEngine.Random.Range(0, 3);

			// Counts outside 0 to 3 leave the bonus cards as generated.
			switch (raceWinStep.correntCount)
			{
				case 0 :
					cards[index] = new ResourceCard(ResourceID.tank,1);
				break;
				case 1 :
					cards[index] = new ResourceCard(ResourceID.impeller,1);
				break;
				case 2 :
					cards[index] = new CollectionItemCard(CollectionItemID.paints,1);
				break;
				case 3 :
					cards[index] = new ResourceCard(ResourceID.clamp,1);
				break;
			}
		}

		void BeginRace(Events.Race_Begin evnt)
		{
			if ((evnt.race.activity is Activity_Random) == false)
				return;

			// Reading index 1 needs the race to have at least two members. Counts above 3 skip the
			// modifier.
			var member = evnt.race.members[1];

			switch (raceWinStep.correntCount)
			{
				case 0 :
				case 1 :
				case 2 :
				case 3 :
					member.physic.AddModificator(new DB.Physic.Car.Modificators.PowerAndGripBonus(0.91f, 60));
				break;
			}
		}

		void RacePlayerPrepare(Events.Race_PlayerPrepare evnt)
		{
			if ((evnt.race.activity is Activity_Random) == false)
				return;

			// Attaches one handler to this player's onRandomCardPreopen. Count 0 gets the
			// second-card tutorial, 2 the collection card, and 1 and 3 the resource card. Any
			// other count attaches none.
			switch (raceWinStep.correntCount)
			{
				case 0 :
				{
					evnt.player.onRandomCardPreopen += CardsPreopen_SecondCArdTraining;
					break;
				}

				case 2 :
					evnt.player.onRandomCardPreopen += CardsPreopen_CollectionCards;
				break;

				case 1 :
				case 3 :
					evnt.player.onRandomCardPreopen += CardsPreopen_OtherResource;
				break;	
			}
		}

		/// <summary>
		/// Forces the first collection-item card, the one planted at count 2, and blocks Next. The
		/// first card opened triggers a dialog that starts 3.2 s later, and Next is unlocked when
		/// that dialog reports back.
		/// </summary>
		void CardsPreopen_CollectionCards(GUI.Race.RaceEnded.RandomCardScreen cardsScreen)
		{
			var cards = cardsScreen.cardsGUI;

			foreach (var card in cards)
			{
				if (card.cardInfo as CollectionItemCard != null)
				{
					UnityEngine.Debug.Log("Подменяем на коллекцию");
					cardsScreen.forcedCard = card;
					break;
				}
			}

			cardsScreen.BlockNextButton();

			// Captured by the lambda so that only the first onCardOpened event builds the dialog.
			var secondCard = false;

			cardsScreen.onCardOpened += c =>
			{
				if (secondCard)
					return;

				secondCard = true;

				DialogWindow dialog_Garage = null;
				dialog_Garage = new DialogWindow("training/training.collectionCard.open", () =>
				{
					new LanteTra.Timer(3.2f, 
						() =>
						{
							dialog_Garage.BindEvents(code =>
							{
								cardsScreen.UnlockNextButton();
							}, null);
							
							dialog_Garage.Start();
						}, "RandomWin_1.CardsPreopen_CollectionCards");
				});
			};
		}

		/// <summary>
		/// Forces the first impeller or clamp card, the ones planted at counts 1 and 3. If none is
		/// present, forcedCard is left as it was.
		/// </summary>
		void CardsPreopen_OtherResource(GUI.Race.RaceEnded.RandomCardScreen cardsScreen)
		{
			var cards = cardsScreen.cardsGUI;

			foreach (var card in cards)
			{
				if (card.cardInfo as ResourceCard != null)
				{
					var resourceCard = card.cardInfo as ResourceCard;

					if (resourceCard.resourceId == ResourceID.impeller || resourceCard.resourceId == ResourceID.clamp)
					{
						cardsScreen.forcedCard = card;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Tutorial for count 0. The first forced card is a non-resource card, and the first reveal
		/// shows a dialog and retargets forcedCard to the planted tank card. Later reveals add the
		/// training_Tuning quest.
		/// </summary>
		void CardsPreopen_SecondCArdTraining(GUI.Race.RaceEnded.RandomCardScreen cardsScreen)
		{
			var cards = cardsScreen.cardsGUI;

			// Tops gold up to 20. For example, 7 gold gets 13 added, and 20 or more is left alone.
			if (PlayerState.gold < 20)
				PlayerState.AddGold(20 - PlayerState.gold);

			foreach (var card in cards)
			{
				if (card.cardInfo as ResourceCard == null)
				{
					cardsScreen.forcedCard = card;
					break;
				}
			}

			cardsScreen.BlockNextButton();

			// True until the first onCardOpened event. After it flips, every later event adds
			// training_Tuning and returns.
			var secondCard = true;

			cardsScreen.onCardOpened += c =>
			{
				if (secondCard == false)
				{
					Progress.Quests.Quest.AddQuest(Progress.Quests.Quest.Create(QuestID.training_Tuning));
					return;
				}

				secondCard = false;

				DialogWindow dialog_Garage = null;
				dialog_Garage = new DialogWindow("training/training.secondCard.open", () =>
				{
					new LanteTra.Timer(0.75f,
						() =>
						{
							dialog_Garage.BindEvents(code =>
							{
							});
							
							dialog_Garage.Start();
						});
				});

				// Retargets the next forced open to the tank card planted at count 0.
				foreach (var __card in cards)
				{
					var resourceCard = __card.cardInfo as ResourceCard;

					if (resourceCard != null && resourceCard.resourceId == ResourceID.tank)
					{
						cardsScreen.forcedCard = __card;
						break;
					}
				}
			};
		}

		protected override void Remove()
		{
			base.Remove();
			Events.Manager.onMapRegionPrepareToShow -= RegionMapPrepareToShow;
			Events.Manager.onRandomActivityInitialyzing -= RandomActivityPrepare;
			Events.Manager.onRaceBagin -= BeginRace;
			Events.Manager.onRacePlayerPrepare -= RacePlayerPrepare;
		}
	}
}
