/*
 * Tracks the activities of one map region: random races filling fixed slots, a ladder of fixed
 * opponents, a boss sequence and a rotating car-swap event. A static list of regions handles
 * loading and saving. Load creates the three regions, and each one either starts fresh with
 * InitNew or restores its saved state with ParseJSON. InitRegions must then call Init, which
 * finishes building the activities and raises the initializing events. Race results return through
 * onRaceEnded handlers: random and event slots are replaced after any result, and ladder and boss
 * steps advance only on a win. randomRaceBalans links ladder wins and random race results to how
 * hard new random races are.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;
using DB.Cars;
using DB.Cards;
using DB.Race;
using LanteTra.Tools.Unity;
using LanteTra;
using LanteTra.Common;
using LanteTra.DataProcess;
using DB.Progress;

/// <summary>
/// Регион. Содержит в себе набор активностей на определённой территории
/// Регионы открываются постепенно
/// </summary>

namespace DB.Activty {
	/// <summary>
	/// Base behaviour for a region. RandomRaceTypes and GetRandomActivityAvailableMap throw here,
	/// so a subclass must override them before any random activity is built or initialized.
	/// </summary>
	public class Region {
		/// <summary>
		/// Money paid for a win and for a loss. InitRandomActivity copies these two values into
		/// every random activity.
		/// </summary>
		protected struct RandomRewardData {
			public int win;
			public int lose;

			public RandomRewardData(int win, int lose) {
				this.win = win;
				this.lose = lose;
			}
		}

		public readonly int id;

		/// <summary>
		/// Set from the number of ladder entries in ParseDifiniction. It clamps the levels used for
		/// opponent picks, and it marks the ladder as finished when _currentLadderLevel reaches it.
		/// </summary>
		protected int _ladderLength = 0;
		public int currentLadderLevel { get { return _currentLadderLevel; } }
		private int _currentLadderLevel = 0;
		protected int ladderRaceCount = 0;
		/// <summary>
		/// Random-race balance. A ladder win subtracts 2 and a random loss subtracts 1. A random
		/// win adds 1 or 2 but is capped at 0. NewRandomActivity turns a negative balance into an
		/// easier balans value. It is saved as "randomBalans".
		/// </summary>
		protected int randomRaceBalans = 0;

		protected CarInstanceInfo[] randomCarInstance;
		protected DriverDescription[] randomOpponentsData;
		protected RandomRewardsDescription[] randomRewards;
		protected RandomRewardsDescription[] garantedRewards;

		protected LadderInfo[] ladderData;
		protected BossInfo[] bossData;

		/// <summary>
		/// Index scratch buffers, allocated on first use with the size of the car pool and the
		/// opponent pool. Each call fills them with the indices of entries that match the ladder
		/// level.
		/// </summary>
		int[] tmpBuffer = null;
		int[] tmpBuffer2 = null;
		/// <summary>
		/// Static, so all regions share it. During one GetRandomActivityBonusCards call it records
		/// which randomRewards index filled each card slot, so the same entry is not drawn twice.
		/// </summary>
		static int[] randomCardsBuffer = new int[3];

		/// <summary>
		/// Picks, with equal odds, a pool car whose stageMin..stageMax range covers the level. The
		/// level is first clamped to [0, _ladderLength-1]. For example, with 10 ladder steps a
		/// level of 12 becomes 9. It uses UnityEngine.Random, so the result follows any seed the
		/// caller has pushed.
		/// </summary>
		protected CarInstanceInfo GetRandomDragCar(int ladderLevel) {
			if (tmpBuffer == null) {
				tmpBuffer = new int[randomCarInstance.Length];
			}
			int tmpCounter = 0;
			if (ladderLevel < 0) {
				ladderLevel = 0;
			}
			if (ladderLevel > _ladderLength - 1) {
				ladderLevel = _ladderLength - 1;
			}
			for (int a = 0; a < randomCarInstance.Length; ++a) {
				CarInstanceInfo info = randomCarInstance[a];
				if (ladderLevel >= info.stageMin && ladderLevel <= info.stageMax) {
					tmpBuffer[tmpCounter++] = a;
				}
			}
			// The integer Range excludes its upper bound, so the pick is one of the first
			// tmpCounter recorded indices.
			return randomCarInstance[tmpBuffer[UnityEngine.Random.Range(0, tmpCounter)]];
		}
		/// <summary>
		/// Uses the same stage-range selection as GetRandomDragCar, but over the opponent pool.
		/// </summary>
		protected DriverDescription GetRandomOpponent(int ladderLevel) {
			if (tmpBuffer2 == null) {
				tmpBuffer2 = new int[randomOpponentsData.Length];
			}
			int tmpCounter = 0;
			if (ladderLevel < 0) {
				ladderLevel = 0;
			}
			if (ladderLevel > _ladderLength - 1) {
				ladderLevel = _ladderLength - 1;
			}
			for (int a = 0; a < randomOpponentsData.Length; ++a) {
				DriverDescription info = randomOpponentsData[a];
				if (ladderLevel >= info.stageMin && ladderLevel <= info.stageMax) {
					tmpBuffer2[tmpCounter++] = a;
				}
			}
			DriverDescription res = randomOpponentsData[tmpBuffer2[UnityEngine.Random.Range(0, tmpCounter)]];
			// The pool stores the name as a localization key, and the returned description carries
			// the translated text.
			res.name = Localization.GetString(res.name);
			return res;
		}

		/// <summary>
		/// Not set in this class. InitRandomActivity reads it for every random activity.
		/// </summary>
		protected RandomRewardData randomRewardMoney;

		/// <summary>
		/// One map position per random slot, sized by SetRandomActivityLength. NewRandomActivity
		/// and ParseJSON index it by slot, because positions are not saved.
		/// </summary>
		protected Vector2[] randomActivityPositions;
		private Activity_Random[] _randomActivityList;
		public Activity_Random[] randomActivityList { get { return _randomActivityList; } }
		protected int randomActivityCount;

		protected Vector2 eventIconPosition;
		protected Activity_Event _eventActivity;
		/// <summary>
		/// Car pools for the swap event, read from events/swap/poolList. InitEvent_Swap picks one
		/// pool, then two cars from that pool.
		/// </summary>
		private CarInstanceInfo[][] events_swap_cars;

		public Region(int id) {
			this.id = id;
		}

		protected virtual RaceDefinition[] RandomRaceTypes() { throw new Exception("RandomRaceTypes not implement"); }
		/// <summary>
		/// Builds an activity for a slot that is not yet initialized. Opponent, map and rewards are
		/// left to InitRandomActivity. The balans value comes from randomRaceBalans. At 0 or -1 it
		/// is always 0. At -2, -3 and -4 it becomes -1 with a 30%, 60% or 85% chance. Below -4 it
		/// is always -1. The race definition is chosen with equal odds from RandomRaceTypes.
		/// </summary>
		protected virtual Activity_Random NewRandomActivity(int index) {
			int balans = 0;
			if (randomRaceBalans == -2) {
				if (UnityEngine.Random.value < 0.30f) {
					balans = -1;
				}
			} else if (randomRaceBalans == -3) {
				if (UnityEngine.Random.value < 0.60f) {
					balans = -1;
				}
			} else if (randomRaceBalans == -4) {
				if (UnityEngine.Random.value < 0.85f) {
					balans = -1;
				}
			} else if (randomRaceBalans < -4) {
				balans = -1;
			} else if (randomRaceBalans < -5) {
				if (UnityEngine.Random.value < 0.33f) {
					balans = -2;
				} else {
					balans = -1;
				}
			} else if (randomRaceBalans < -6) {
				if (UnityEngine.Random.value < 0.50f) {
					balans = -2;
				} else {
					balans = -1;
				}
			}

			Activity_Random activity = new Activity_Random(balans);
			RaceDefinition[] raceDefinitions = RandomRaceTypes();
			float t = UnityEngine.Random.value;
			RaceDefinition raceDefinition = raceDefinitions[UnityEngine.Random.Range(0, raceDefinitions.Length)];
			activity.raceDefinition = raceDefinition;
			// The new seed is stored so that InitRandomActivity makes the same picks for this
			// activity when it runs again after a reload.
			activity.randomSeed = Common.GenerateRandomSeed();
			activity.mapPosition = randomActivityPositions[index];
			return activity;
		}
		/// <summary>
		/// Replaces every slot except exclude, compared by reference. The default null replaces all
		/// slots. Each new activity is fully initialized before it is stored. Listeners are told
		/// about the old and new activity, with reason reroll, before the old one's Remove is
		/// called.
		/// </summary>
		public void RerollRandomActivity(Activity_Random exclude = null) {
			for (int a = 0; a < _randomActivityList.Length; ++a) {
				Activity_Random oldActivity = _randomActivityList[a];
				if (oldActivity == exclude) { continue; }
				Activity_Random newActivity = NewRandomActivity(a);
				InitRandomActivity(newActivity);
				_randomActivityList[a] = newActivity;
				Events.Manager.Region_RandomActivity_Complited(this, oldActivity, newActivity, Events.ActivityChangeReason.reroll);
				oldActivity.Remove();
			}
		}
		/// <summary>
		/// Draws new bonus cards for every slot but keeps each race. The draws use the current
		/// UnityEngine.Random state, not the activity seed.
		/// </summary>
		public void RerollRandomActivityReward() {
			for (int a = 0; a < _randomActivityList.Length; ++a) {
				Activity_Random activity = _randomActivityList[a];
				activity.bonusCards = GetRandomActivityBonusCards(activity);
			}
		}
		/// <summary>
		/// Must run before InitNew, Init, ParseJSON or ToJSON, since all of them index these arrays
		/// up to randomActivityCount.
		/// </summary>
		protected void SetRandomActivityLength(int length) {
			randomActivityCount = length;
			_randomActivityList = new Activity_Random[length];
			randomActivityPositions = new Vector2[length];
		}
		/// <summary>
		/// Fills in an activity's details inside its own seeded random state, so the picks can be
		/// reproduced. Drag, expert_drag, rollon_drag and breakout races get a pool car at
		/// _currentLadderLevel plus ladderOffset; other types get no car here. The driver is picked
		/// at _currentLadderLevel with no offset. Win and loss experience are fixed at 30 and 10.
		/// </summary>
		public virtual void InitRandomActivity(Activity_Random activity) {
			Common.PushRandomState(activity.randomSeed);
			int ladderLevel = _currentLadderLevel + activity.ladderOffset;
			switch (activity.raceDefinition.type) {
				case RaceType.drag:
				case RaceType.expert_drag: {
						activity.opponentCar = GetRandomDragCar(ladderLevel);
						break;
					}
				case RaceType.rollon_drag: {
						activity.opponentCar = GetRandomDragCar(ladderLevel);
						break;
					}
				case RaceType.breakout: {
						activity.opponentCar = GetRandomDragCar(ladderLevel);
						break;
					}
			}
			activity.cardsAreRandom = true;
			activity.opponent = GetRandomOpponent(_currentLadderLevel);
			activity.bonusCards = GetRandomActivityBonusCards(activity);
			MapID[] possibleMaps = GetRandomActivityAvailableMap(activity);
			activity.map = possibleMaps[UnityEngine.Random.Range(0, possibleMaps.Length)];
			activity.winMoney = randomRewardMoney.win;
			activity.looseMoney = randomRewardMoney.lose;
			activity.winExpa = 30;
			activity.looseExpa = 10;
			// Restores the random state saved by PushRandomState. Only the draws between the push
			// and this pop depend on activity.randomSeed.
			Common.PopRandomSeed();
			// Each call adds another completion handler. Calling this again on the same activity
			// makes it run RandomActivityComplited more than once.
			BindRandomActivity(activity);
			Events.Manager.Region_RandomActivity_Inityalizing(this, activity);
		}
		protected virtual MapID[] GetRandomActivityAvailableMap(Activity_Random activity) {
			throw new Exception("Not Implement");
		}
		/// <summary>
		/// Builds three cards. One random position takes a guaranteed card, and the other two
		/// positions are weighted draws from randomRewards. An entry qualifies when its flags share
		/// a bit with the race mask (1 for the drag types, 8 for breakout) and the ladder level is
		/// at least the entry's ladderLevel. A guaranteed entry must also have a null condition or
		/// one that passes its Check. Afterwards a chest may replace one of the non-guaranteed
		/// cards.
		/// </summary>
		public BonusCard[] GetRandomActivityBonusCards(Activity_Random activity) {
			int flags = 0;
			switch (activity.raceDefinition.type) {
				case RaceType.drag:
				case RaceType.expert_drag:
				case RaceType.rollon_drag: {
						flags = 1;
						break;
					}
				case RaceType.breakout: {
						flags = 8;
						break;
					}
			}

			int garantCount = 0;
			int intCardPosition = UnityEngine.Random.Range(0, 3);
			int RandomCardWeight = 0;
			// A negative offset is clamped to 0 here, but there is no upper clamp.
			int ladderLevel = _currentLadderLevel + activity.ladderOffset;
			if (ladderLevel < 0) { ladderLevel = 0; }
			for (int a = 0; a < randomRewards.Length; ++a) {
				RandomRewardsDescription info = randomRewards[a];
				if ((info.flags & flags) != 0) {
					if (ladderLevel >= info.ladderLevel) {
						RandomCardWeight += info.weight;
					}
				}
			}

			BonusCard[] bonusCards = new BonusCard[3];

			for (int i = 0; i < 3; ++i) {
				if (i == intCardPosition) { continue; }
				randomCardsBuffer[i] = 0;
				// Weighted pick: rnd starts in [0, total) and each qualifying weight is subtracted
				// until rnd is 0 or below. For example, with weights 5, 3 and 2 (total 10) and rnd
				// 6: 6-5=1, then 1-3=-2, so the second entry wins.
				int rnd = UnityEngine.Random.Range(0, RandomCardWeight);
				for (int a = 0; a < randomRewards.Length; ++a) {
					RandomRewardsDescription info = randomRewards[a];
					if ((info.flags & flags) != 0) {
						if (ladderLevel >= info.ladderLevel) {
							rnd -= info.weight;
							if (rnd <= 0) {
								bool alreadyExists = false;
								// Compares the entry with the indices stored in randomCardsBuffer
								// for lower slots. On a match the loop moves on, and since rnd is
								// already 0 or below, the next qualifying entry that is not a
								// duplicate is taken. If none is left, the slot stays null.
								for (int r = 0; r < i; ++r) {
									if (randomCardsBuffer[r] == a) {
										alreadyExists = true;
										break;
									}
								}
								if (alreadyExists) { continue; }
								randomCardsBuffer[i] = a;
								bonusCards[i] = BonusCard.CreateFromDefinition(info.type, info.param);
								break;
							}
						}
					}
				}
			}

			// Total weight of the guaranteed entries that pass the type, level and condition
			// checks.
			for (int a = 0; a < garantedRewards.Length; ++a) {
				RandomRewardsDescription info = garantedRewards[a];
				if ((info.flags & flags) != 0) {
					if (ladderLevel >= info.ladderLevel) {
						if (info.condition == null || info.condition.Check()) {
							garantCount += info.weight;
						}
					}
				}
			}

			randomCardsBuffer[intCardPosition] = 0;

			// Same subtract-until-zero pick over the guaranteed entries. Check() runs again here,
			// so it must give the same answer it gave when the total was computed.
			int rnd2 = UnityEngine.Random.Range(0, garantCount);
			for (int a = 0; a < garantedRewards.Length; ++a) {
				RandomRewardsDescription info = garantedRewards[a];
				if ((info.flags & flags) != 0) {
					if (ladderLevel >= info.ladderLevel) {
						if (info.condition == null || info.condition.Check()) {
							rnd2 -= info.weight;
							if (rnd2 <= 0) {
								bonusCards[intCardPosition] = BonusCard.CreateFromDefinition(info.type, info.param);
								break;
							}
						}
					}
				}
			}
			// Fills gaps by copying the slot 0 card object. If slot 1 is empty, both slots 1 and 2
			// are overwritten with it. If only slot 2 is empty, slot 2 gets it. If slot 0 is
			// empty, nothing is filled.
			if (bonusCards[0] == null) {
			} else if (bonusCards[1] == null) {
				bonusCards[1] = bonusCards[2] = bonusCards[0];
			} else if (bonusCards[2] == null) {
				bonusCards[2] = bonusCards[0];
			}

			// The chest chance depends on the region's slot count: 0.4 for one slot, 0.25 for two,
			// and 0.18 for any other count.
			float chanceToRandomChest = 0f;
			switch (randomActivityCount) {
				case 1: chanceToRandomChest = 0.4f; break;
				case 2: chanceToRandomChest = 0.25f; break;
				default: chanceToRandomChest = 0.18f; break;
			}
			if(Chest.Chest.AllowRandomLoot() && UnityEngine.Random.value < chanceToRandomChest) {
				// Moves the chest position off intCardPosition so the guaranteed card is never
				// replaced. For example, if the guaranteed card is at 1 and the roll gives 1, the
				// chest goes to 0 or 2 with roughly even odds.
				int changedPosition = UnityEngine.Random.Range(0, 3);
				if(changedPosition == intCardPosition) {
					switch (changedPosition) {
						case 0: changedPosition = UnityEngine.Random.value > 0.5f ? 1 : 2; break;
						case 1: changedPosition = UnityEngine.Random.value > 0.5f ? 0 : 2; break;
						case 2: changedPosition = UnityEngine.Random.value > 0.5f ? 0 : 1; break;
					}
				}

				// The chest parameter is the region id plus one.
				bonusCards[changedPosition] = BonusCard.CreateFromDefinition(Cards.CardType.randomChest, id + 1);
			}

			return bonusCards;
		}
		/// <summary>
		/// Builds a random drag race on the activity's map and pushes its environment. The handler
		/// added here logs metrics and updates randomRaceBalans. For example, from -3 a win gives
		/// -1 with a 33% chance and -2 otherwise, and a loss gives -4. ladderRaceCount counts
		/// random races started since the last ladder win.
		/// </summary>
		public virtual void StartRandomAcivity(Activity_Random activty, Boosters.Booster[] boosters) {
			Race.Race race = null;
			Race.Drag.Drag_Random race3 = new Race.Drag.Drag_Random(activty, this);
			race3.raceMap = Race.Map.Create(activty.map);
			race3.dragScript = new Race.Scripts.Drag.Drag_Random(race3);
			race3.boosters = boosters;
			race = race3;
		
			Environments.Race race_env = Environments.Race.Create(race);
			LanteTra.Environment.PushEnvironment(race_env);
			activty.onRaceEnded += (win) => {
				MetricEventParam p1 = new MetricEventParam("winrate", win ? 1 : 0);
				MetricEventParam p2 = new MetricEventParam("balans", activty.ladderOffset);
				// The metric event is nested as region, then ladder level, then car model, and
				// each level carries the winrate and ladderOffset parameters.
				Metrics.LogEvent("race.random.ended", new MetricEventParam("region." + (id + 1), new MetricEventParam("ladder." + currentLadderLevel, new MetricEventParam("car." + Car.selected.prefab.model, p1, p2), p1, p2)));
				if (win) {
					if(UnityEngine.Random.value < 0.33f) {
						randomRaceBalans += 2;
					} else {
						randomRaceBalans += 1;
					}
					if(randomRaceBalans > 0) { randomRaceBalans = 0; }
				}
				else {
					randomRaceBalans -= 1;
				}
			};
			ladderRaceCount += 1;
		}
		/// <summary>
		/// Runs on any result, so the slot is replaced whether the race was won or lost.
		/// </summary>
		protected void BindRandomActivity(Activity_Random activity) {
			activity.onRaceEnded += (win) => { RandomActivityComplited(activity); };
		}
		/// <summary>
		/// Finds the finished activity's slot by reference; if it is not found, slot 0 is used. It
		/// first rerolls every other slot, then builds and initializes a fresh activity for this
		/// slot and raises the completed event. The finished activity's Remove is deferred with
		/// ExecuteAfterUpdate, whereas RerollRandomActivity removes immediately.
		/// </summary>
		public virtual void RandomActivityComplited(Activity_Random activity) {
			Activity_Random complitedActivity = activity;
			int index = 0;
			for (int a = 0; a < randomActivityCount; ++a) {
				if (_randomActivityList[a] == activity) {
					index = a;
				}
			}
			RerollRandomActivity(activity);
			Activity_Random newActivity = NewRandomActivity(index);
			_randomActivityList[index] = newActivity;
			InitRandomActivity(newActivity);
			Events.Manager.Region_RandomActivity_Complited(this, complitedActivity, newActivity, Events.ActivityChangeReason.complited);
			LanteTra.Application.ExecuteAfterUpdate(() => {
				complitedActivity.Remove();
			});
		}

		public Activity_Event eventActivity { get { return _eventActivity; } }
		/// <summary>
		/// Always creates a swap event with a new seed. If an event already existed, the new one's
		/// readyTime is set to localTime plus 3 * 3600; the very first event gets no readyTime. The
		/// event is not initialized here, so InitEventActivity must follow.
		/// </summary>
		public void CreateEventActivity() {
			Activity_Event ev = null;
			ev = new Activity_Event_Swap();
			ev.randomSeed = Common.GenerateRandomSeed();
			if (_eventActivity != null) {
				ev.readyTime = LanteTra.Application.localTime + 3 * 3600;
			}
			_eventActivity = ev;
		}
		/// <summary>
		/// Requires _eventActivity to exist, which InitNew and ParseJSON ensure. Places the icon
		/// and, for car_swap, draws the cars and rewards.
		/// </summary>
		private void InitEventActivity() {
			_eventActivity.mapPosition = eventIconPosition;
			switch (_eventActivity.raceDefinition.type) {
				case RaceType.car_swap: {
						InitEvent_Swap(_eventActivity as Activity_Event_Swap);
						break;
					}
			}
		}
		protected void BindEventActivity(Activity_Event activity) {
			activity.onRaceEnded += EventComplited;
		}
		/// <summary>
		/// Chooses the race from _eventActivity's type, not from the argument's type. Only car_swap
		/// builds a race, and it always uses region_1_DragStrip. Boosters are assigned only when
		/// they are not null.
		/// </summary>
		public virtual void StartEventActivity(Activity_Event activity, Boosters.Booster[] boosters) {
			Race.Race race = null;
			switch (_eventActivity.raceDefinition.type) {
				case RaceType.car_swap: {
						Race.Drag.Drag_Event race2 = new Race.Drag.Drag_Event(activity, this);
						race2.dragScript = new Race.Scripts.Drag.Drag_Event_Swap(race2);
						race2.raceMap = Race.Map.Create(MapID.region_1_DragStrip);
						race = race2;
						break;
					}
			}
			if (boosters != null) {
				race.boosters = boosters;
			}
			
			Environments.Race race_env = Environments.Race.Create(race);
			LanteTra.Environment.PushEnvironment(race_env);
		}
		/// <summary>
		/// A car_swap event is replaced after any result, win or loss.
		/// </summary>
		public virtual void EventComplited(bool win) {
			switch (_eventActivity.raceDefinition.type) {
				case RaceType.car_swap: {
						RerollEventActivity();
						break;
					}
			}			
		}
		/// <summary>
		/// Keeps the old event so that listeners receive both it and the new, already initialized
		/// one.
		/// </summary>
		public void RerollEventActivity() {
			Activity_Event oldActivity = _eventActivity;
			CreateEventActivity();
			InitEventActivity();
			Events.Manager.Region_Event_Complited(this, oldActivity, _eventActivity);
		}

		/// <summary>
		/// Draws a pool and two car indices from the event seed. If the indices match, the opponent
		/// index steps one left or right and wraps around. For example, in a pool of 4 with both
		/// indices at 3, a step of +1 gives 4, which wraps to 0. Rewards and money are fixed
		/// values.
		/// </summary>
		private void InitEvent_Swap(Activity_Event_Swap activity) {
			Common.PushRandomState(activity.randomSeed);
			int poolIndex = UnityEngine.Random.Range(0, events_swap_cars.Length);
			var swapPool = events_swap_cars[poolIndex];
			int n1 = UnityEngine.Random.Range(0, swapPool.Length);
			int n2 = UnityEngine.Random.Range(0, swapPool.Length);
			if (n1 == n2) {
				n2 += UnityEngine.Random.value < 0.5 ? -1 : 1;
				if (n2 >= swapPool.Length) {
					n2 = 0;
				}
				if (n2 < 0) {
					n2 = swapPool.Length - 1;
				}
			}
			activity.opponentCar = swapPool[n2];
			activity.playerCar = swapPool[n1];
			activity.opponent = GetRandomOpponent(_currentLadderLevel);
			activity.bonusCards = new BonusCard[] { new Cards.SilverCard(3000), new Cards.ExpaCard(75) };
			activity.winMoney = 1500;
			activity.looseMoney = 500;
			activity.winExpa = 45;
			activity.looseExpa = 10;
			
			Common.PopRandomSeed();
			BindEventActivity(activity);
		}

		/// <summary>
		/// Set from the boss list count in ParseDifiniction. A boss level at or above it means
		/// every boss is beaten.
		/// </summary>
		protected int _bossLength = 0;
		public Activity_Boss bossActivity { get { return _bossActivity; } }
		public int currentBossLevel { get { return _currentBossLevel; } }
		protected Activity_Boss _bossActivity = null;
		protected Vector2 bossIconPosition;
		private int _currentBossLevel = 0;
		/// <summary>
		/// When every boss is beaten, builds a completed placeholder with no opponent or handler.
		/// Otherwise it builds from bossData at the current level and passes level+1 as the step.
		/// Only the first three reward definitions are filled, so a rewardCount above 3 leaves null
		/// cards. A win pays 5000 money and nothing else.
		/// </summary>
		public void CreateBossActivity() {
			if (_currentBossLevel >= _bossLength) {
				_bossActivity = new Activity_Boss(_bossLength, _bossLength, _bossLength);
				_bossActivity.complited = true;
				_bossActivity.mapPosition = bossIconPosition;
				return;
			}
			BossInfo info = bossData[_currentBossLevel];
			_bossActivity = new Activity_Boss(_currentBossLevel + 1, _currentBossLevel + 1, _bossLength);
			_bossActivity.opponent = new DriverDescription(Localization.GetString(info.opponentName));
			_bossActivity.opponentCar = new CarInstanceInfo(info.carInstance, 0, info.carPrefab);
			_bossActivity.opponentCar.drag_402 = info.drag_402;
			_bossActivity.addRewardInfo = info.addRewardinfo;

			_bossActivity.bonusCards = new BonusCard[info.rewardCount];
			if (info.rewardCount >= 1) {
				_bossActivity.bonusCards[0] = BonusCard.CreateFromDefinition(info.reward_1_type, info.reward_1_param);
			}
			if (info.rewardCount >= 2) {
				_bossActivity.bonusCards[1] = BonusCard.CreateFromDefinition(info.reward_2_type, info.reward_2_param);
			}
			if (info.rewardCount >= 3) {
				_bossActivity.bonusCards[2] = BonusCard.CreateFromDefinition(info.reward_3_type, info.reward_3_param);
			}
			_bossActivity.raceDefinition = info.raceDefinition;
			_bossActivity.map = info.mapId;

			_bossActivity.winMoney = 5000;
			_bossActivity.looseMoney = 0;
			_bossActivity.winExpa = 0;
			_bossActivity.looseExpa = 0;
			_bossActivity.mapPosition = bossIconPosition;
			BindBossActivity(_bossActivity);
		}
		/// <summary>
		/// Builds a boss drag race on the activity's map. Boosters are assigned as given, even when
		/// null.
		/// </summary>
		public virtual void StartBossActivity(Activity_Boss activity, Boosters.Booster[] boosters) {
			Race.Drag.Drag_Boss race = null;
			race = new Race.Drag.Drag_Boss(activity, this);
			race.raceMap = Race.Map.Create(activity.map);
			race.dragScript = new Race.Scripts.Drag.Drag_Boss(race);
			race.boosters = boosters;
			Environments.Race race_env = Environments.Race.Create(race);
			LanteTra.Environment.PushEnvironment(race_env);
		}
		/// <summary>
		/// Only a win advances the boss; after a loss the same boss stays.
		/// </summary>
		protected void BindBossActivity(Activity_Boss activity) {
			activity.onRaceEnded += (win) => {
				if (win) { BossComplited(); }
			};
		}
		/// <summary>
		/// Advances the level, rebuilds the boss, notifies listeners with the old and new activity,
		/// and removes the old one after the update.
		/// </summary>
		public virtual void BossComplited() {
			Activity_Boss complitedActivity = _bossActivity;
			_currentBossLevel++;
			CreateBossActivity();
			Events.Manager.Region_Boss_Complited(this, complitedActivity, _bossActivity);
			LanteTra.Application.ExecuteAfterUpdate(() => {
				complitedActivity.Remove();
			});
		}

		protected Activity_Ladder _ladderActivity = null;
		public Activity_Ladder ladderActivity { get { return _ladderActivity; } }
		protected Vector2 ladderIconPosition;
		/// <summary>
		/// Follows the same pattern as CreateBossActivity, using ladderData. The step must lie in
		/// [0, _ladderLength], where _ladderLength means the ladder is finished. Money and
		/// experience come from the entry, and a loss gives nothing.
		/// </summary>
		private void CreateLadderActivity() {
			if (_currentLadderLevel == _ladderLength) {
				this._ladderActivity = new Activity_Ladder(0, 0);
				_ladderActivity.complited = true;
				_ladderActivity.mapPosition = ladderIconPosition;
				return;
			}

			this._ladderActivity = new Activity_Ladder(_currentLadderLevel + 1, _ladderLength);

			LadderInfo info = ladderData[_currentLadderLevel];
			_ladderActivity.opponent = new DriverDescription(Localization.GetString(info.opponentName));
			CarInstanceInfo carInfo = new CarInstanceInfo(info.carInstance, 0, info.carPrefab);
			carInfo.drag_402 = info.drag_402;
			_ladderActivity.opponentCar = carInfo;
			_ladderActivity.addRewardInfo = info.addRewardinfo;

			_ladderActivity.bonusCards = new BonusCard[info.rewardCount];
			if (info.rewardCount >= 1) {
				_ladderActivity.bonusCards[0] = BonusCard.CreateFromDefinition(info.reward_1_type, info.reward_1_param);
			}
			if (info.rewardCount >= 2) {
				_ladderActivity.bonusCards[1] = BonusCard.CreateFromDefinition(info.reward_2_type, info.reward_2_param);
			}
			if (info.rewardCount >= 3) {
				_ladderActivity.bonusCards[2] = BonusCard.CreateFromDefinition(info.reward_3_type, info.reward_3_param);
			}
			_ladderActivity.raceDefinition = info.raceDefinition;
			_ladderActivity.map = info.mapId;
			_ladderActivity.winMoney = info.winMoney;
			_ladderActivity.winExpa = info.winExpa;
			_ladderActivity.looseMoney = 0;
			_ladderActivity.looseExpa = 0;

			_ladderActivity.mapPosition = ladderIconPosition;
			BindLadderActivity(_ladderActivity);
		}
		public virtual void StartLadderAcivity(Activity_Ladder activty, Boosters.Booster[] boosters) {
		}
		protected void BindLadderActivity(Activity_Ladder activity) {
			activity.onRaceEnded += (win) => { if (win) { LadderStepComplited(); } };
		}
		/// <summary>
		/// On a ladder win it logs how many random races were started since the previous step,
		/// resets that count, and lowers randomRaceBalans by 2. For example, 0 becomes -2, giving
		/// new random races a 30% chance of balans -1. It then advances, rebuilds and announces the
		/// new step before the completed event, and removes the old activity after the update.
		/// </summary>
		public virtual void LadderStepComplited() {
			Activity_Ladder complitedActivity = _ladderActivity;
			Metrics.LogEvent("region.ladder.win", new MetricEventParam("region." + (id + 1), new MetricEventParam("ladder." + currentLadderLevel, new MetricEventParam("raceCount", ladderRaceCount))));
			ladderRaceCount = 0;
			randomRaceBalans -= 2;
			_currentLadderLevel++;
			CreateLadderActivity();
			InitLadderActivity();
			Events.Manager.Region_LadderStep_Complited(this, complitedActivity, _ladderActivity);
			LanteTra.Application.ExecuteAfterUpdate(() => {
				complitedActivity.Remove();
			});
		}
		/// <summary>
		/// Only raises the initializing event; the ladder activity is built by
		/// CreateLadderActivity.
		/// </summary>
		public virtual void InitLadderActivity() {
			if (_ladderActivity != null) {
				Events.Manager.Region_LadderActivity_Inityalizing(this, _ladderActivity);
			}
		}

		/// <summary>
		/// Starts a region with no saved state. Random slots are built but not initialized, the
		/// ladder restarts at 0, and the boss is built from the current boss level, which is not
		/// reset here. Init must follow.
		/// </summary>
		public virtual void InitNew() {
			for (int a = 0; a < randomActivityCount; ++a) {
				_randomActivityList[a] = NewRandomActivity(a);
			}
			_currentLadderLevel = 0;
			CreateBossActivity();
			CreateLadderActivity();
			CreateEventActivity();
		}

		/// <summary>
		/// Runs after InitNew or ParseJSON. It completes the event and every non-null random slot,
		/// binding their completion handlers, and raises the ladder initializing event.
		/// </summary>
		public void Init() {
			InitEventActivity();
			InitLadderActivity();
			for(int a = 0; a < randomActivityCount; ++a) {
				Activity_Random activity = _randomActivityList[a];
				if (activity != null) {
					InitRandomActivity(activity);
				}
			}
		}

		/// <summary>
		/// With no selected car, every activity counts as available.
		/// </summary>
		public bool CheckSelectedCarAvailable(Activity targetActivity) {
			if(Car.selected == null) {
				return true;
			}
			return CheckCarAvailable(Car.selected, targetActivity);
		}
		/// <summary>
		/// The base version rejects every car unless a subclass overrides it.
		/// </summary>
		public virtual bool CheckCarAvailable(Car car, Activity targetActivity) { return false; }

		/// <summary>
		/// Reads the shape written by ToJSON. A missing random entry gets a new activity, and a
		/// missing event gets a new one. Without a ladder object, the step, race count and balance
		/// keep their current values. The ladder is rebuilt either way. A "boss" object is
		/// expected.
		/// </summary>
		public virtual void ParseJSON(Dictionary<string, object> root) {
			List<object> randomactivities = root.GetArray("rand", randomActivityCount);
			for (int a = 0; a < randomActivityCount; ++a) {
				Dictionary<string, object> activityJSON = randomactivities.GetJSON(a, null);
				if (activityJSON == null) {
					_randomActivityList[a] = NewRandomActivity(a);
				} else {
					// The constructor gets 0 and ParceJSON restores the rest. The map position
					// comes from the slot because it is not saved.
					Activity_Random activity = new Activity_Random(0);
					activity.ParceJSON(activityJSON);
					activity.mapPosition = randomActivityPositions[a];
					_randomActivityList[a] = activity;
				}
			}
			Dictionary<string, object> eventActivityJSON = root.GetJSON("event", -1);
			if (eventActivityJSON == null) {
				CreateEventActivity();
			} else {
				_eventActivity = Activity_Event.CreateFromJSON(eventActivityJSON);
			}

			Dictionary<string, object> ladderJSON = root.GetJSON("ladder", -1);
			if (ladderJSON != null) {
				_currentLadderLevel = ladderJSON.GetInt("step");
				ladderRaceCount = ladderJSON.GetInt("raceCount");
				randomRaceBalans = ladderJSON.GetInt("randomBalans");
				
			}
			CreateLadderActivity();

			Dictionary<string, object> bossJSON = root.GetJSON("boss", -1);
			_currentBossLevel = bossJSON.GetInt("progress");
			CreateBossActivity();
		}
		/// <summary>
		/// Writes the rand array, the ladder step, race count and balance, the boss progress, and
		/// the event if one exists. Every random slot must be set, since each one's ToJSON is
		/// called.
		/// </summary>
		public virtual void ToJSON(StringBuilder stream) {
			stream.Append("{");
			stream.Append("\"rand\":[");
			for (int a = 0; a < randomActivityCount; ++a) {
				if (a != 0) {
					stream.Append(",");
				}
				stream.Append('{');
				_randomActivityList[a].ToJSON(stream);
				stream.Append('}');
			}
			stream.Append("]");
			stream.Append(",\"ladder\":{");
			stream.Append("\"step\":").Append(_currentLadderLevel);
			stream.Append(",\"raceCount\":").Append(ladderRaceCount);
			stream.Append(",\"randomBalans\":").Append(randomRaceBalans);
			stream.Append("}");
			stream.Append(",\"boss\":{");
			stream.Append("\"progress\":").Append(_currentBossLevel);
			stream.Append("}");
			if (_eventActivity != null) {
				stream.Append(",\"event\":{");
				_eventActivity.ToJSON(stream);
				stream.Append("}");
			}
			stream.Append("}");
		}

		/// <summary>
		/// Loads a TextAsset from Resources and fills the car pool, both reward tables, the
		/// opponents, the ladder, the boss steps and the swap pools. Every section except poolList
		/// is expected to exist. The ladder and boss lengths come from the list counts. At the end
		/// the parsed dictionary is cleared and the asset unloaded.
		/// </summary>
		protected void ParseDifiniction(string path) {
			TextAsset propsText = Resources.Load<TextAsset>(path);
			Dictionary<string, object> root = Json.Parse(propsText.text) as Dictionary<string, object>;

			Dictionary<string, object> cars = root.GetJSON("cars", -1);
			List<object> carList = cars.GetArray("list", -1);
			randomCarInstance = new CarInstanceInfo[carList.Count];
			for (int a = 0; a < carList.Count; ++a) {
				Dictionary<string, object> carJSON = carList.GetJSON(a, null);
				randomCarInstance[a].path = carJSON.GetString("path");
				randomCarInstance[a].variant = carJSON.GetInt("variant");
				randomCarInstance[a].drag_402 = carJSON.GetFloat("drag");
				randomCarInstance[a].prefabID = carJSON.GetInt("prefab");
				randomCarInstance[a].stageMin = carJSON.GetInt("stageMin");
				randomCarInstance[a].stageMax = carJSON.GetInt("stageMax");
			}

			Dictionary<string, object> randomRewards = root.GetJSON("rewards", -1);
			List<object> arrRewardList = randomRewards.GetArray("list", -1);
			this.randomRewards = new RandomRewardsDescription[arrRewardList.Count];
			for (int a = 0; a < this.randomRewards.Length; ++a) {
				this.randomRewards[a].ParseJSON(arrRewardList.GetJSON(a, null));
			}
			arrRewardList = randomRewards.GetArray("garant", -1);
			this.garantedRewards = new RandomRewardsDescription[arrRewardList.Count];
			for (int a = 0; a < this.garantedRewards.Length; ++a) {
				this.garantedRewards[a].ParseJSON(arrRewardList.GetJSON(a, null));
			}

			Dictionary<string, object> opponents = root.GetJSON("opponents", -1);
			var oppList = opponents.GetArray("list", -1);
			randomOpponentsData = new DriverDescription[oppList.Count];
			for (int a = 0; a < randomOpponentsData.Length; ++a) {
				randomOpponentsData[a].ParseJSON(oppList.GetJSON(a, null));
			}

			var ladder = root.GetJSON("ladder", -1);
			var ladderList = ladder.GetArray("list", -1);
			_ladderLength = ladderList.Count;
			ladderData = new LadderInfo[_ladderLength];
			for (int a = 0; a < _ladderLength; ++a) {
				ladderData[a].ParceJSON(ladderList.GetJSON(a, null));
			}

			var boss = root.GetJSON("boss", -1);
			var bossStepList = boss.GetArray("list", -1);
			_bossLength = bossStepList.Count;
			bossData = new BossInfo[_bossLength];
			for (int a = 0; a < _bossLength; ++a) {
				bossData[a].ParceJSON(bossStepList.GetJSON(a, null));
			}

			var evnt = root.GetJSON("events", -1);
			var swap = evnt.GetJSON("swap", -1);
			var poolList = swap.GetArray("poolList", -1);
			if (poolList != null) {
				events_swap_cars = new CarInstanceInfo[poolList.Count][];
				for(int a = 0; a < poolList.Count; ++a) {
					var poolData = poolList.GetJSON(a, null);
					var carList2 = poolData.GetArray("list", -1);
					// A pool without a list stops loading with an exception.
					if (carList2 == null) { throw new Exception("Empty swap pool"); }
					CarInstanceInfo[] carInfo = new CarInstanceInfo[carList2.Count];
					for (int b = 0; b < carList2.Count; ++b) {
						Dictionary<string, object> carJSON = carList2.GetJSON(b, null);
						CarInstanceInfo info = new CarInstanceInfo();
						info.path = carJSON.GetString("car");
						// Swap cars get variant 0 and only a path and prefab.
						info.variant = 0;
						info.prefabID = carJSON.GetInt("prefab");
						carInfo[b] = info;
					}
					events_swap_cars[a] = carInfo;
				}
			}
			
			root.Clear();

			Resources.UnloadAsset(propsText);
		}
		#region Static
		/// <summary>
		/// Holds regions A, B and C at indices 0 to 2. The saved "state" array uses the same order.
		/// </summary>
		private static List<Region> regions;
		/// <summary>
		/// The number of opened regions, which defaults to 1. OpenRegion compares a 1-based region
		/// number against it.
		/// </summary>
		private static int _regionsOpened;
		private static int _currentRegion;
		public static int regionsOpened { get { return _regionsOpened; } }
		public static int currentRegion { get { return _currentRegion; } set { _currentRegion = value; } }
		/// <summary>
		/// Rewrites the raw save dictionary for one version step. Case 1010 sets one open region,
		/// keeps only the first state entry and caps region A's boss progress at 2. Case 1013
		/// resets region A's ladder and boss to 0. Case 1014 caps region A's ladder at 6 and boss
		/// at 2, and empties the second and third entries. Case 1015 sets a migration flag when at
		/// least three regions are open.
		/// </summary>
		public static void Migration(Dictionary<string, object> root, int toVersion) {
			switch (toVersion) {
				case 1010: {
						root["opened"] = 1;
						root["current"] = 0;
						var stateArray = root.GetArray("state", 6);
						stateArray.RemoveRange(1, stateArray.Count - 1);
						var regionA = stateArray.GetJSON(0, null);
						var regionABoss = regionA.GetJSON("boss", -1);
						int bossProgress = regionABoss.GetInt("progress");
						if(bossProgress >= 3) {
							regionABoss["progress"] = 2;
						}
						break;
					}
				case 1013: {
						var stateArray = root.GetArray("state", 6);
						var regionA = stateArray.GetJSON(0, null);

						var regionALadder = regionA.GetJSON("ladder", -1);
						var regionABoss = regionA.GetJSON("boss", -1);

						regionALadder["step"] = 0;
						regionABoss["progress"] = 0;
						break;
					}
				case 1014: {
						root["opened"] = 1;
						root["current"] = 0;
						var stateArray = root.GetArray("state", 6);
						var regionA = stateArray.GetJSON(0, null);

						var regionALadder = regionA.GetJSON("ladder", -1);
						int ladderProgress = regionALadder.GetInt("step");
						if(ladderProgress > 6) {
							regionALadder["step"] = 6;
						}
						var regionABoss = regionA.GetJSON("boss", -1);
						int bossProgress = regionABoss.GetInt("progress");
						if (bossProgress > 2) {
							regionABoss["progress"] = 2;
						}

						var regionB = stateArray.GetJSON(1, "{}");
						var regionC = stateArray.GetJSON(2, "{}");

						regionB.Clear();
						regionC.Clear();
						break;
					}
				case 1015: {
						int regionsOpened = root.GetInt("opened");
						if(regionsOpened >= 3) {
							GameProgress.migrationParams["1015_need_add_region3_quests"] = 1;
						}
						break;
					}
			}

		}
		/// <summary>
		/// Always creates the three regions in a fixed order. A missing or empty state entry starts
		/// that region fresh, otherwise it is parsed. InitRegions must run afterwards.
		/// </summary>
		public static void Load(Dictionary<string, object> root) {
			regions = new List<Region>(6);
			regions.Add(new Region_A());
			regions.Add(new Region_B());
			regions.Add(new Region_C());
			

			_regionsOpened = root.GetInt("opened", 1);
			_currentRegion = root.GetInt("current", 0);

			var stateArray = root.GetArray("state", 6);
			for (int a = 0; a < regions.Count; ++a) {
				Dictionary<string, object> regionData = stateArray.GetJSON(a, null);
				Region region = regions[a];
				if (regionData == null || regionData.Count == 0) {
					region.InitNew();
				} else {
					region.ParseJSON(regionData);
				}
			}
		}
		/// <summary>
		/// Requires Load to have filled the list.
		/// </summary>
		public static void InitRegions() {
			foreach (Region region in regions) {
				region.Init();
			}
		}
		/// <summary>
		/// Writes the keys that Load reads back, with one ToJSON object per region in list order.
		/// </summary>
		public static void Save(StringBuilder stream) {
			stream.Append('{');
			stream.Append("\"opened\":").Append(_regionsOpened);
			stream.Append(",\"current\":").Append(_currentRegion);
			stream.Append(",\"state\":[");
			for (int a = 0; a < regions.Count; ++a) {
				if (a != 0) {
					stream.Append(',');
				}
				Region region = regions[a];
				region.ToJSON(stream);
			}
			stream.Append(']');
			stream.Append('}');
		}

		/// <summary>
		/// Acts only when the number exceeds the opened count. For example, with 1 opened,
		/// OpenRegion(3) sets 3 and runs only the case 3 quests, so the region 2 quests are not
		/// added. It also sets the global chest tier to the region number.
		/// </summary>
		public static void OpenRegion(int regionIndex) {
			if (regionIndex > _regionsOpened) {
				_regionsOpened = regionIndex;

				switch (regionIndex) {
					case 2: {
							GameProgress.SetFlag(ProgressFlag.partition_available_dealer);
							Progress.Quests.Quest.AddQuest(Progress.Quests.QuestID.region_2_Scenario);
							Progress.Quests.Quest.AddQuest(Progress.Quests.QuestID.region_2_WinAtRow);
							break;
						}
					case 3: {
							Progress.Quests.Quest.AddQuest(Progress.Quests.QuestID.region_3_Scenario);
							Progress.Quests.Quest.AddQuest(Progress.Quests.QuestID.region_3_ThroughHardship);
							break;
						}
				}
				

				Progress.MetaData.GameMetaData.milestones.Reach("Region Opened " + _regionsOpened);

				Events.Manager.Region_Opened(_regionsOpened);
				Chest.Chest.globalChestTier = regionIndex;
			}
		}
		/// <summary>
		/// Takes a 0-based index. An out-of-range index is reported as an error and returns null.
		/// </summary>
		public static Region Get(int index) {
			if (index >= regions.Count || index < 0) { LanteTra.Develop.DevTools.Report("Invalid Region Index: " + index, " ", LanteTra.Develop.ReportLevel.error); return null; }
			return regions[index];
		}
		#endregion
	}
}
