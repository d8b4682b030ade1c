/*
 * Routes game notifications through one static hub. Each notification has a static event and a
 * raiser method. The raiser wraps its arguments in an event object, runs every subscribed handler
 * synchronously and returns that same object to the caller. Init must run before any raiser: it
 * gives every event a no-op handler, so no raiser invokes a null delegate, and it sets the shared
 * blocked flag. While the flag is set, most raisers return null without building or dispatching
 * anything; the chest, resource-count, fuel, booster, collection, paint-partition, begin-game and
 * statistic raisers ignore it. Unlock clears the flag, and the classes after Manager carry
 * readonly fields filled once by their constructors.
 */
using System;
using DB.Activty;
using DB.Cars;
using DB.Race;
using DB.Chest;
using DB.Progress;
using DB.Progress.Quests;
using DB.Progress.Collections;
using LanteTra;
using System.Collections.Generic;
using DB.Cards;
using DB.Boosters;
using DB.PremiumShop.Actions;
using DB.GUI.CityMap;
using DB.GUI.Garage;
using DB.Immovables;


namespace DB.Events
{
    public static class Manager
    {
        /// <summary>
        /// Shared gate for the checked raisers: true from Init until Unlock, during which they skip
        /// construction and dispatch and return null. It starts false, so before Init a checked
        /// raiser would dispatch straight away, and invoking an event nobody has subscribed to
        /// throws NullReferenceException.
        /// </summary>
        static bool blocked = false;


        /// <summary>
        /// Installs a no-op handler on each of the seven region and activity events so their
        /// raisers can invoke them without a null check. Plain assignment replaces the whole
        /// delegate, so any handler attached before this runs is dropped; subscribers must attach
        /// after Init.
        /// </summary>
        static void Init_Activity ()
        {
            DB.Events.Manager.onBossComplited = (p0) => { };
            DB.Events.Manager.onEventActivityComplited = (p0) => { };
            DB.Events.Manager.onLadderStepComplited = (p0) => { };
            DB.Events.Manager.onRandomActivityInitialyzing = (p0) => { };
            DB.Events.Manager.onRandomActivityComplited = (p0) => { };
            DB.Events.Manager.onRegionOpened = (p0) => { };
            DB.Events.Manager.onLadderActivityInitialyzing = (p0) => { };
        }





        public static event Action<Events.Region_Boss_Complited> onBossComplited;
        /// <summary>
        /// The completed boss and nextBoss are passed through unchecked, so handlers receive
        /// whatever the caller supplied, null included. Returns null while blocked, so callers that
        /// use the result must test it first.
        /// </summary>
        public static Events.Region_Boss_Complited Region_Boss_Complited (Region region, Activity_Boss complitetBoss, Activity_Boss nextBoss)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Region_Boss_Complited(region, complitetBoss, nextBoss);

            // Handlers run synchronously in subscription order; if one throws, the exception
            // leaves this method, later handlers do not run and no event object is returned.
            Manager.onBossComplited(evnt);

            return evnt;
        }



        public static event Action<Events.Region_Event_Complited> onEventActivityComplited;
        /// <summary>
        /// Follows the same gate, build, dispatch and return sequence as the boss raiser, carrying
        /// the finished and following event activities of the region.
        /// </summary>
        public static Events.Region_Event_Complited Region_Event_Complited (Region region, Activity_Event complitetEvent, Activity_Event nextEvent)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Region_Event_Complited(region, complitetEvent, nextEvent);

            Manager.onEventActivityComplited(evnt);

            return evnt;
        }


        public static event Action<Events.Region_LadderStep_Complited> onLadderStepComplited;
        /// <summary>
        /// The event object exposes the two steps through its complited and next fields, not under
        /// the parameter names used here.
        /// </summary>
        public static Events.Region_LadderStep_Complited Region_LadderStep_Complited (Region region, Activity_Ladder complitetStep, Activity_Ladder nextStep)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Region_LadderStep_Complited(region, complitetStep, nextStep);

            Manager.onLadderStepComplited(evnt);

            return evnt;
        }

        public static event Action<Events.Region_LadderActivityInitialyzing> onLadderActivityInitialyzing;
        /// <summary>
        /// Setup-time notification for a ladder activity; between Init and Unlock it is suppressed
        /// and returns null.
        /// </summary>
        public static Events.Region_LadderActivityInitialyzing Region_LadderActivity_Inityalizing (Region region, Activity_Ladder activity)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Region_LadderActivityInitialyzing(region, activity);

            Manager.onLadderActivityInitialyzing(evnt);

            return evnt;
        }


        public static event Action<Events.Region_RandomActivityInitialyzing> onRandomActivityInitialyzing;
        /// <summary>
        /// Accepts the base Activity type rather than Activity_Random, so any activity subtype can
        /// be passed here, while the completion raiser below requires Activity_Random.
        /// </summary>
        public static Events.Region_RandomActivityInitialyzing Region_RandomActivity_Inityalizing (Region region, Activity activity)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Region_RandomActivityInitialyzing(region, activity);

            Manager.onRandomActivityInitialyzing(evnt);

            return evnt;
        }

        public static event Action<Events.Region_RandomActivity_Complited> onRandomActivityComplited;
        /// <summary>
        /// The reason value travels unchanged into the event next to both activities; the completed
        /// activity ends up in the event's prew field.
        /// </summary>
        public static Events.Region_RandomActivity_Complited Region_RandomActivity_Complited (Region region, Activity_Random complitetActivitiy, Activity_Random nextActivity, ActivityChangeReason reason)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Region_RandomActivity_Complited(region, complitetActivitiy, nextActivity, reason);

            Manager.onRandomActivityComplited(evnt);

            return evnt;
        }



        public static event Action<Events.Region_Opened> onRegionOpened;
        /// <summary>
        /// The region is looked up only after the gate check. The lookup index is regionId - 1
        /// while the event keeps the unshifted id: for regionId 3, Region.Get receives 2 and
        /// handlers see regionId 3.
        /// </summary>
        public static Events.Region_Opened Region_Opened (int regionId)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Region_Opened(Region.Get(regionId - 1), regionId);

            Manager.onRegionOpened(evnt);

            return evnt;
        }



        /// <summary>
        /// Gives the six car events no-op handlers. Like the other private Init_ helpers, it is
        /// reached only through Init, which resets everything together.
        /// </summary>
        static void Init_Cars ()
        {
            DB.Events.Manager.onCarAdded = (p0) => { };
            DB.Events.Manager.onCarAvailableTuningChanged = (p0) => { };
            DB.Events.Manager.onCarUpgradeInstalled = (p0) => { };
            DB.Events.Manager.onCarPaintChanged = (p0) => { };
            DB.Events.Manager.onCarStylingChanged = (p0) => { };
            DB.Events.Manager.onCarWheelChanged = (p0) => { };
        }


        public static event Action<Events.Cars_AddToOwn> onCarAdded;
        /// <summary>
        /// The raiser name differs from both its event, onCarAdded, and its payload type,
        /// Cars_AddToOwn, so subscribers must attach to onCarAdded to hear it.
        /// </summary>
        public static Events.Cars_AddToOwn Cars_AddToOwning (Car car)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Cars_AddToOwn(car);

            Manager.onCarAdded(evnt);

            return evnt;
        }


        public static event Action<Events.Cars_UpgradeInstalled> onCarUpgradeInstalled;
        /// <summary>
        /// Forwards the car and the installed upgrade descriptor without checking either; the
        /// payload class at the end of this file stores both as readonly fields.
        /// </summary>
        public static Events.Cars_UpgradeInstalled Cars_UpgradeInstalled (Car car, UpgradeDesc upgrade)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Cars_UpgradeInstalled(car, upgrade);

            Manager.onCarUpgradeInstalled(evnt);

            return evnt;
        }


        public static event Action<Events.Cars_AvailableTunungChanged> onCarAvailableTuningChanged;
        /// <summary>
        /// The upgrades value is a raw ulong stored as given; nothing in this raiser interprets or
        /// validates it.
        /// </summary>
        public static Events.Cars_AvailableTunungChanged Cars_AvailableTuningChanged (Car car, ulong upgrades)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Cars_AvailableTunungChanged(car, upgrades);

            Manager.onCarAvailableTuningChanged(evnt);

            return evnt;
        }


        public static event Action<Events.Cars_PaintApplayed> onCarPaintChanged;
        /// <summary>
        /// Gated like the other car raisers, so a paint applied between Init and Unlock produces no
        /// notification and returns null.
        /// </summary>
        public static Events.Cars_PaintApplayed Cars_PaintChanged (Car car, Paint paint)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Cars_PaintApplayed(car, paint);

            Manager.onCarPaintChanged(evnt);

            return evnt;
        }


        public static event Action<Events.Cars_StylingApplayed> onCarStylingChanged;
        /// <summary>
        /// Carries the styling slot and the variant index exactly as given; no range check is made
        /// on variant.
        /// </summary>
        public static Events.Cars_StylingApplayed Cars_StylingChanged (Car car, StylingSlots slot, int variant)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Cars_StylingApplayed(car, slot, variant);

            Manager.onCarStylingChanged(evnt);

            return evnt;
        }


        public static event Action<Events.Cars_WheelApplayed> onCarWheelChanged;
        /// <summary>
        /// model and axis are plain ints stored without validation; any value, including negative
        /// ones, reaches handlers unchanged.
        /// </summary>
        public static Events.Cars_WheelApplayed Cars_WheelChanged (Car car, int model, int axis)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Cars_WheelApplayed(car, model, axis);

            Manager.onCarWheelChanged(evnt);

            return evnt;
        }



        /// <summary>
        /// The two perk events get their no-op handlers in Init itself rather than in a helper, so
        /// they are reset with all the others.
        /// </summary>
        public static event Action<Events.Character_Perk_Lerned> onCharacterPerkLerned;
        public static Events.Character_Perk_Lerned Character_PerkLerned (PerkID perk)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Character_Perk_Lerned(perk);

            Manager.onCharacterPerkLerned(evnt);

            return evnt;
        }


        public static event Action<Events.Character_Perk_PointsChanged> onCharacterPerkPointsChanged;
        /// <summary>
        /// Forwards the PerkPointsState value supplied by the caller; this raiser computes no
        /// totals itself.
        /// </summary>
        public static Events.Character_Perk_PointsChanged Character_PerkPointsChanged (PerkPointsState points)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Character_Perk_PointsChanged(points);

            Manager.onCharacterPerkPointsChanged(evnt);

            return evnt;
        }



        /// <summary>
        /// Unlike the other helpers this one is public, so calling it again after startup replaces
        /// every chest subscriber with a no-op.
        /// </summary>
        public static void InitChest ()
        {
            DB.Events.Manager.onChest_FreeChanged = (p0) => { };
            DB.Events.Manager.onChest_TierUpgraded = (p0) => { };
            DB.Events.Manager.onChest_OpeningProcessing = (p0) => { };
            DB.Events.Manager.onChest_Opened = (p0) => { };
            DB.Events.Manager.onChest_AddedToStorage = (p0) => { };
        }


        public static event Action<Events.Chests_FreeStateChanged> onChest_FreeChanged;
        /// <summary>
        /// Chest raisers have no blocked check, so they dispatch even between Init and Unlock and
        /// never return null.
        /// </summary>
        public static Events.Chests_FreeStateChanged Chest_FreeChestChanged (bool opened)
        {
            var evnt = new Events.Chests_FreeStateChanged(opened);

            Manager.onChest_FreeChanged(evnt);

            return evnt;
        }


        public static event Action<Events.Chests_TierUpgraded> onChest_TierUpgraded;
        /// <summary>
        /// The tier number is forwarded unchecked; zero or negative tiers reach handlers as given.
        /// </summary>
        public static Events.Chests_TierUpgraded Chest_TierUpgraded (int tier)
        {
            var evnt = new Events.Chests_TierUpgraded(tier);

            Manager.onChest_TierUpgraded(evnt);

            return evnt;
        }


        public static event Action<Events.Chests_OpeningPreprocessing> onChest_OpeningProcessing;
        /// <summary>
        /// Handlers receive the chest together with the card list the caller built. Because this
        /// raiser is ungated, it fires during the blocked phase too.
        /// </summary>
        public static Events.Chests_OpeningPreprocessing Chest_OpeningProcessing (DB.Chest.Chest chest, List<BonusCard> cards)
        {
            var evnt = new Events.Chests_OpeningPreprocessing(chest, cards);

            Manager.onChest_OpeningProcessing(evnt);

            return evnt;
        }


        public static event Action<Events.Chests_Opened> onChest_Opened;
        /// <summary>
        /// The OpenChestSource value lets handlers tell apart the ways a chest can be opened
        /// without the raiser branching on it.
        /// </summary>
        public static Events.Chests_Opened Chest_Opened (DB.Chest.Chest chest, OpenChestSource source)
        {
            var evnt = new Events.Chests_Opened(chest, source);

            Manager.onChest_Opened(evnt);

            return evnt;
        }


        public static event Action<Events.Chests_AddedToSlot> onChest_AddedToStorage;
        /// <summary>
        /// Ungated like the other chest raisers; it reports the chest only and carries no slot
        /// index.
        /// </summary>
        public static Events.Chests_AddedToSlot Chest_AddedToStorage (DB.Chest.Chest chest)
        {
            var evnt = new Events.Chests_AddedToSlot(chest);

            Manager.onChest_AddedToStorage(evnt);

            return evnt;
        }



        /// <summary>
        /// Resets the two city-map events; both of their raisers are gated.
        /// </summary>
        static void Init_Citymap ()
        {
            DB.Events.Manager.onMapRegionPrepareToShow = (p0) => { };
            DB.Events.Manager.onMapRaceWindowOpened = (p0) => { };
        }


        public static event Action<Events.MapView_RegionPrepareToShow> onMapRegionPrepareToShow;
        /// <summary>
        /// Returns null while blocked, so map code that reads the result must handle that case.
        /// </summary>
        public static Events.MapView_RegionPrepareToShow Map_RegionPrepareToShow (Region region)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.MapView_RegionPrepareToShow(region);

            Manager.onMapRegionPrepareToShow(evnt);

            return evnt;
        }


        public static event Action<Events.MapView_RaceWindowOpened> onMapRaceWindowOpened;
        /// <summary>
        /// The race window object itself is handed to handlers, so they can reach it through the
        /// event object.
        /// </summary>
        public static Events.MapView_RaceWindowOpened Map_RaceWindowOpened (BeginRaceWindow window)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.MapView_RaceWindowOpened(window);

            Manager.onMapRaceWindowOpened(evnt);

            return evnt;
        }



        /// <summary>
        /// Of the four events reset here, only onProgressChanged has a gated raiser; the paint,
        /// begin-game and statistic raisers fire even while blocked.
        /// </summary>
        static void Init_Common ()
        {
            DB.Events.Manager.onStatisticChanged = (p) => { };
            DB.Events.Manager.onProgressChanged = (p0) => { };
            DB.Events.Manager.onPaintPartitionOpenned = (p0) => { };
            DB.Events.Manager.onBeginGame = (p0) => { };
        }


        public static event Action<Events.Common_ProgressChanged> onProgressChanged;
        /// <summary>
        /// Carries a single ProgressFlag; only this one of the common raisers can return null.
        /// </summary>
        public static Events.Common_ProgressChanged Progress_Changed (ProgressFlag flag)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Common_ProgressChanged(flag);

            Manager.onProgressChanged(evnt);

            return evnt;
        }


        public static event Action<Events.Common_PaintPartitionOpened> onPaintPartitionOpenned;
        /// <summary>
        /// Ungated, so opening a paint partition is always dispatched and the event object is
        /// always returned.
        /// </summary>
        public static Events.Common_PaintPartitionOpened OpenPaintPartition (PaintPartition partition)
        {
            var evnt = new Events.Common_PaintPartitionOpened(partition);

            Manager.onPaintPartitionOpenned(evnt);

            return evnt;
        }


        public static event Action<Events.Common_BeginGame> onBeginGame;
        /// <summary>
        /// Ungated, so it can announce the start of a game while the blocked state set by Init is
        /// still in force; the event object carries nothing from the caller.
        /// </summary>
        public static Events.Common_BeginGame BeginGame ()
        {
            var evnt = new Events.Common_BeginGame();

            Manager.onBeginGame(evnt);

            return evnt;
        }


        public static event Action<Events.Statistic_Value_Changed> onStatisticChanged;
        /// <summary>
        /// Ungated; the partition and the values object are forwarded together without validation.
        /// </summary>
        public static Events.Statistic_Value_Changed Statistic_Changed (StatisticPartition partition, StatisticValues values)
        {
            var evnt = new Events.Statistic_Value_Changed(partition, values);

            Manager.onStatisticChanged(evnt);

            return evnt;
        }



        /// <summary>
        /// Uses += rather than =, so it adds a no-op handler on top of any existing subscribers
        /// instead of replacing them; each further Init call adds one more no-op to each shop
        /// event.
        /// </summary>
        static void Init_PremShop ()
        {
            DB.Events.Manager.onShopActionStarted += (p0) => { };
            DB.Events.Manager.onShopActionRemoved += (p0) => { };
        }


        public static event Action<Events.Shop_Action_Started> onShopActionStarted;
        /// <summary>
        /// Gated like most raisers; the shop action object is forwarded as given.
        /// </summary>
        public static Events.Shop_Action_Started Shop_ActionStarted (ShopAction action)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Shop_Action_Started(action);

            Manager.onShopActionStarted(evnt);

            return evnt;
        }


        public static event Action<Events.Shop_Action_Removed> onShopActionRemoved;
        /// <summary>
        /// Mirrors Shop_ActionStarted for removal, sharing the same gate and the same ShopAction
        /// argument type.
        /// </summary>
        public static Events.Shop_Action_Removed Shop_ActionRemoved (ShopAction action)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Shop_Action_Removed(action);

            Manager.onShopActionRemoved(evnt);

            return evnt;
        }



        /// <summary>
        /// Resets the three quest events; all three raisers below share the gate.
        /// </summary>
        static void Init_Quests ()
        {
            DB.Events.Manager.onScriptRemove = (p0) => { };
            DB.Events.Manager.onScriptAdded = (p0) => { };
            DB.Events.Manager.onScriptComplited = (p0) => { };
        }


        public static event Action<Events.Script_Remove> onScriptRemove;
        /// <summary>
        /// While blocked, removing, adding or completing a quest produces no notification and
        /// returns null.
        /// </summary>
        public static Events.Script_Remove Script_Removed (Quest quest)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Script_Remove(quest);

            Manager.onScriptRemove(evnt);

            return evnt;
        }


        public static event Action<Events.Script_Added> onScriptAdded;
        /// <summary>
        /// The quest object is forwarded as given; no duplicate check is made, so adding the same
        /// quest twice raises twice.
        /// </summary>
        public static Events.Script_Added Script_Added (Quest quest)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Script_Added(quest);

            Manager.onScriptAdded(evnt);

            return evnt;
        }


        public static event Action<Events.Script_Complited> onScriptComplited;
        /// <summary>
        /// Raises onScriptComplited; the method name is spelled differently from the event and
        /// payload type.
        /// </summary>
        public static Events.Script_Complited Script_Comlited (Quest quest)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Script_Complited(quest);

            Manager.onScriptComplited(evnt);

            return evnt;
        }



        /// <summary>
        /// Resets the four race events, all of whose raisers are gated.
        /// </summary>
        static void Init_Race ()
        {
            DB.Events.Manager.onRaceEnded = (p0) => { };
            DB.Events.Manager.onRaceBagin = (p0) => { };
            DB.Events.Manager.onRacePlayerPrepare = (p0) => { };
            DB.Events.Manager.onRaceRewardApplayed = (p0) => { };
        }


        public static event Action<Events.Race_Ending> onRaceEnded;
        /// <summary>
        /// ProgressState is written as DB.Race.ProgressState, tying it to the race namespace rather
        /// than to any same-named type brought in by the other usings.
        /// </summary>
        public static Events.Race_Ending Race_Ended (DB.Race.Race race, DB.Race.ProgressState state)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Race_Ending(race, state);

            Manager.onRaceEnded(evnt);

            return evnt;
        }


        public static event Action<Events.Race_Begin> onRaceBagin;
        /// <summary>
        /// Raises onRaceBagin, whose name differs in spelling from this method.
        /// </summary>
        public static Events.Race_Begin Race_Begin (DB.Race.Race race)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Race_Begin(race);

            Manager.onRaceBagin(evnt);

            return evnt;
        }


        public static event Action<Events.Race_PlayerPrepare> onRacePlayerPrepare;
        /// <summary>
        /// The player's RaceMember comes before the race here, the reverse of the other race
        /// raisers.
        /// </summary>
        public static Events.Race_PlayerPrepare Race_PlayerPrepare (RaceMember player, DB.Race.Race race)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Race_PlayerPrepare(player, race);

            Manager.onRacePlayerPrepare(evnt);

            return evnt;
        }


        public static event Action<Events.Race_RewardApplay> onRaceRewardApplayed;
        /// <summary>
        /// The silver and expa amounts are forwarded as given; nothing checks sign or range, so
        /// zero or negative values reach handlers unchanged.
        /// </summary>
        public static Events.Race_RewardApplay Race_RewardApplayed (DB.Race.Race race, int silver, int expa)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Race_RewardApplay(race, silver, expa);

            Manager.onRaceRewardApplayed(evnt);

            return evnt;
        }



        /// <summary>
        /// Resets the five resource, booster and collection events; only the card-opened raiser
        /// among them is gated.
        /// </summary>
        static void Init_Resources ()
        {
            DB.Events.Manager.onResource_CardOpened = (p0) => { };
            DB.Events.Manager.onResource_CountChanged = (p0) => { };
            DB.Events.Manager.onBooster_Using = (p0) => { };
            DB.Events.Manager.onCollection_ItemCountChange = (p0) => { };
            DB.Events.Manager.onFuelDecrement = (p0) => { };
        }


        public static event Action<Events.BonusCard_Opened> onResource_CardOpened;
        /// <summary>
        /// The only gated raiser in the resource group, so card openings are hidden while blocked
        /// and the other resource changes are not.
        /// </summary>
        public static Events.BonusCard_Opened Resource_CardOpened (BonusCard card, CardSource source)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.BonusCard_Opened(card, source);

            Manager.onResource_CardOpened(evnt);

            return evnt;
        }


        public static event Action<Events.Resource_CountChanging> onResource_CountChanged;
        /// <summary>
        /// Ungated: resource changes during the blocked phase still reach handlers. delta is an int
        /// that may be negative, and this raiser only reports it; it changes no resource.
        /// </summary>
        public static Events.Resource_CountChanging Resource_CountChanging (ResourceID resource, int delta, ResourceSource source)
        {
            var evnt = new Events.Resource_CountChanging(resource, delta, source);

            Manager.onResource_CountChanged(evnt);

            return evnt;
        }


        public static event Action<Events.Resource_FuelSpend> onFuelDecrement;
        /// <summary>
        /// Reports fuel spending as an int delta only; it neither changes the stored fuel nor
        /// checks the sign.
        /// </summary>
        public static Events.Resource_FuelSpend Resource_FuelDecrement (int delta)
        {
            var evnt = new Events.Resource_FuelSpend(delta);

            Manager.onFuelDecrement(evnt);

            return evnt;
        }


        public static event Action<Events.Booster_Using> onBooster_Using;
        /// <summary>
        /// Ungated; the booster and the race member that used it are forwarded together.
        /// </summary>
        public static Events.Booster_Using Booster_Used (Booster booster, RaceMember member)
        {
            var evnt = new Events.Booster_Using(booster, member);

            Manager.onBooster_Using(evnt);

            return evnt;
        }


        public static event Action<Events.Collection_ItemsContChange> onCollection_ItemCountChange;
        /// <summary>
        /// Reports count and delta separately; nothing here checks that they agree with each other.
        /// </summary>
        public static Events.Collection_ItemsContChange Collection_ItemCountChange (CollectionItemID item, int count, int delta, ResourceSource source)
        {
            var evnt = new Events.Collection_ItemsContChange(item, count, delta, source);

            Manager.onCollection_ItemCountChange(evnt);

            return evnt;
        }



        /// <summary>
        /// Setup entry point: raises the gate, then installs no-op handlers everywhere. Because
        /// most helpers assign rather than add, Init must run before any subscriber attaches, and
        /// Unlock must follow for gated raisers to dispatch.
        /// </summary>
        public static void Init ()
        {
            // The gate stays raised after Init returns; only Unlock lowers it.
            Manager.blocked = true;

            Init_PremShop();
            Init_Activity();
            Init_Resources();
            Init_Cars();
            Init_Race();
            Init_Quests();
            Init_Common();
            InitChest();
            Init_Citymap();

            // These seven events have no helper and are reset directly here, in the same
            // assign-and-replace way.
            DB.Events.Manager.onImmovableBuy = (p0) => { };
            DB.Events.Manager.onImmovableUpgrade = (p0) => { };
            DB.Events.Manager.onCharacterPerkLerned = (p0) => { };
            DB.Events.Manager.onCharacterPerkPointsChanged = (p0) => { };
            DB.Events.Manager.onEnvironmentStateChanged = (p0) => { };
            DB.Events.Manager.onEnvironmentTransition = (p0) => { };
            DB.Events.Manager.onGarageToolkitChanged = (p0) => { };
        }


        /// <summary>
        /// Lowers the gate. Nothing in this class raises it again except another Init call, which
        /// also drops subscribers attached by assignment.
        /// </summary>
        public static void Unlock ()
        {
            Manager.blocked = false;
        }



        public static event Action<Events.Immovable_Bought> onImmovableBuy;
        /// <summary>
        /// Gated; the bought immovable is forwarded as given.
        /// </summary>
        public static Events.Immovable_Bought Immovable_Bought (Immovable immovable)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Immovable_Bought(immovable);

            Manager.onImmovableBuy(evnt);

            return evnt;
        }


        public static event Action<Events.Immovable_Upgrade> onImmovableUpgrade;
        /// <summary>
        /// Shares the Immovable argument type with Immovable_Bought but raises a separate event, so
        /// subscribers must attach to each one they need.
        /// </summary>
        public static Events.Immovable_Upgrade Immovable_Upgrade (Immovable immovable)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Immovable_Upgrade(immovable);

            Manager.onImmovableUpgrade(evnt);

            return evnt;
        }


        public static event Action<Events.Environment_StateChanged> onEnvironmentStateChanged;
        /// <summary>
        /// LanteTra.Environment is written out in full because using System also brings in
        /// System.Environment, and the bare name would be ambiguous.
        /// </summary>
        public static Events.Environment_StateChanged Environment_StateChanged (LanteTra.Environment environment, Environment_State state)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Environment_StateChanged(environment, state);

            Manager.onEnvironmentStateChanged(evnt);

            return evnt;
        }


        public static event Action<Events.Environment_Transition> onEnvironmentTransition;
        /// <summary>
        /// Both environments are forwarded without comparison, so a transition from an environment
        /// to itself is still raised.
        /// </summary>
        public static Events.Environment_Transition Environment_Transition (LanteTra.Environment from, LanteTra.Environment to)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Environment_Transition(from, to);

            Manager.onEnvironmentTransition(evnt);

            return evnt;
        }


        public static event Action<Events.Garage_ToolkitChanged> onGarageToolkitChanged;
        /// <summary>
        /// Gated; the toolkit object is handed to handlers unchanged.
        /// </summary>
        public static Events.Garage_ToolkitChanged Garage_ToolkitChanged (Toolkit toolkit)
        {
            if (Manager.blocked) {
                return null;
            }

            var evnt = new Events.Garage_ToolkitChanged(toolkit);

            Manager.onGarageToolkitChanged(evnt);

            return evnt;
        }

    }



    /// <summary>
    /// The region field holds the Region.Get result and regionId the unshifted id, so the id is one
    /// more than the index used for the lookup.
    /// </summary>
    public class Region_Opened : Event
    {
        public readonly Region region;
        public readonly int regionId;

        public Region_Opened (Region region, int regionId)
        {
            this.region = region;
            this.regionId = regionId;
        }

    }


    /// <summary>
    /// activity is typed as the base Activity, matching the raiser that accepts any activity
    /// subtype.
    /// </summary>
    public class Region_RandomActivityInitialyzing : Event
    {
        public readonly Region region;
        public readonly Activity activity;

        public Region_RandomActivityInitialyzing (Region region, Activity activity)
        {
            this.region = region;
            this.activity = activity;
        }
    }


    /// <summary>
    /// Payload for ladder setup; it holds only the region and the activity being initialised.
    /// </summary>
    public class Region_LadderActivityInitialyzing : Event
    {
        public readonly Region region;
        public readonly Activity_Ladder activity;

        public Region_LadderActivityInitialyzing (Region region, Activity_Ladder activity)
        {
            this.region = region;
            this.activity = activity;
        }
    }

    /// <summary>
    /// The constructor takes region first but assigns it last; the field order does not affect the
    /// values stored.
    /// </summary>
    public class Region_Boss_Complited : Event
    {
        public readonly Activity_Boss complitedBoss;
        public readonly Activity_Boss nextBoss;
        public readonly Region region;

        public Region_Boss_Complited (Region region, Activity_Boss complitedBoss, Activity_Boss nextBoss)
        {
            this.complitedBoss = complitedBoss;
            this.nextBoss = nextBoss;
            this.region = region;
        }
    }

    /// <summary>
    /// The constructor parameters are named complitedBoss and nextBoss but fill the complited and
    /// next fields; the stored objects are Activity_Ladder steps.
    /// </summary>
    public class Region_LadderStep_Complited : Event
    {
        public readonly Activity_Ladder complited;
        public readonly Activity_Ladder next;
        public readonly Region region;

        public Region_LadderStep_Complited (Region region, Activity_Ladder complitedBoss, Activity_Ladder nextBoss)
        {
            this.complited = complitedBoss;
            this.next = nextBoss;
            this.region = region;

        }
    }

    /// <summary>
    /// Holds the finished and following event activities with their region, each set once in the
    /// constructor.
    /// </summary>
    public class Region_Event_Complited : Event
    {
        public readonly Activity_Event complitedEvent;
        public readonly Activity_Event nextEvent;
        public readonly Region region;

        public Region_Event_Complited (Region region, Activity_Event complitedEvent, Activity_Event nextEvent)
        {
            this.complitedEvent = complitedEvent;
            this.nextEvent = nextEvent;
            this.region = region;
        }
    }


    /// <summary>
    /// prew holds the activity passed in as complited, and reason keeps the caller's change reason
    /// unchanged.
    /// </summary>
    public class Region_RandomActivity_Complited : Event
    {
        public readonly Activity_Random prew;
        public readonly Activity_Random next;
        public readonly Region region;
        public readonly ActivityChangeReason reason;

        public Region_RandomActivity_Complited (Region region, Activity_Random complited, Activity_Random next, ActivityChangeReason reason)
        {
            this.prew = complited;
            this.next = next;
            this.region = region;
            this.reason = reason;
        }
    }



    /// <summary>
    /// Payload for adding a car; it carries only the car reference.
    /// </summary>
    public class Cars_AddToOwn : Event
    {
        public readonly Car car;

        public Cars_AddToOwn (Car car)
        {
            this.car = car;
        }
    }

    /// <summary>
    /// Pairs the car with the upgrade descriptor installed on it, both readonly after construction.
    /// </summary>
    public class Cars_UpgradeInstalled : Event
    {
        public readonly Car car;
        public readonly UpgradeDesc upgrade;

        public Cars_UpgradeInstalled (Car car, UpgradeDesc upgrade)
        {
            this.car = car;
            this.upgrade = upgrade;
        }
    }
}
