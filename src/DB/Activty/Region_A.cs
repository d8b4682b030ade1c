/*
 * Configures the first region of the activity map: reward data, icon and random-activity
 * positions, its definition file, and which random race types and maps it offers. The overrides
 * supply the random race pool, the maps for a random activity, and the car filter for this region.
 * Starting a random expert drag turns into a one-off introductory quest until the expert-mode
 * feature has been marked as referenced. Ladder starts run the base logic and then push a drag
 * race environment.
 */
using System;

using UnityEngine;
using DB.GUI.Popup;
using LanteTra;
using DB.Cars;

namespace DB.Activty 
{
    public class Region_A : Region
    {
        /// <summary>
        /// Random pool while the ladder level is 2 or lower: drag_402 only.
        /// </summary>
        private RaceDefinition[] randomTypes_l3;
        /// <summary>
        /// Pool from ladder level 3 on. drag_402 fills three of the five slots and expert_402 fills
        /// two, so the repeats set how often each type appears in the array.
        /// </summary>
        private RaceDefinition[] randomTypes_ge3;
        /// <summary>
        /// Maps for every random activity in this region, whatever its race. region_1_Illegal is
        /// listed twice out of three.
        /// </summary>
        private Race.MapID[] randomMaps;

        public Region_A() : base(RegionID.region_a)
        {
            randomRewardMoney = new RandomRewardData(350, 100);
            // Two slots are set here, matching the positions 0 and 1 written below.
            SetRandomActivityLength(2);
            ladderIconPosition = new Vector2(4.05f, 09.08f);
            bossIconPosition = new Vector2(09.76f, 18.10f);
            eventIconPosition = new Vector2(-3.66f, 18.33f);
            randomActivityPositions[0] = new Vector2(-8.57f, 9.79f);
            randomActivityPositions[1] = new Vector2(3.77f, 17.56f);
            ParseDifiniction("regions/region.1");

            randomTypes_l3 = new RaceDefinition[] {RaceDefinition.drag_402};
            randomTypes_ge3 = new RaceDefinition[] {RaceDefinition.drag_402, RaceDefinition.drag_402, RaceDefinition.drag_402, RaceDefinition.expert_402, RaceDefinition.expert_402};
            randomMaps = new Race.MapID[] {Race.MapID.region_1_Illegal, Race.MapID.region_1_Illegal, Race.MapID.region_1_Docks};
        }

        protected override RaceDefinition[] RandomRaceTypes()
        {
            // Levels 0–2 get the drag-only pool, so level 3 is the first that can offer expert
            // races.
            if (currentLadderLevel <= 2)
                return randomTypes_l3;
            return randomTypes_ge3;
        }

        /// <summary>
        /// The activity argument is not consulted, so every random race here draws from the same
        /// three-entry list.
        /// </summary>
        protected override Race.MapID[] GetRandomActivityAvailableMap(Activity_Random activity)
        {
            return randomMaps;
        }

        /// <summary>
        /// Any class A car qualifies. A boss activity also accepts one extra model outside class A,
        /// and every other car is refused.
        /// </summary>
        public override bool CheckCarAvailable(Car car, Activity targetActivity)
        {
            if (car.prefab.carClass == CarClass.A)
                return true;
            if (targetActivity is Activity_Boss && car.prefab.model == Physic.Car.ModelsID.TOYOTA_CELICA)
                return true;
            return false;
        }

        public override void StartRandomAcivity(Activity_Random activty, Boosters.Booster[] boosters)
        {
            switch (activty.raceDefinition.type)
            {
                case RaceType.expert_drag:
                    {
                        // While the expert-mode feature still needs a reference, a random expert
                        // drag is replaced by an introductory quest. Opponent, opponent car and
                        // cards are copied, but the race is forced to expert quarter length on
                        // region_1_Illegal with the Quest_FirstExpert script, and rewards are
                        // fixed at 1000 money and 50 experience.
                        if (Progress.MetaData.GameMetaData.featureReference.NeedReference(Progress.MetaData.GameFeature.race_expert_mode))
                        {
                            Activity activity = new Activity();
                            activity.raceDefinition = new RaceDefinition(RaceType.expert_drag, RaceLength.quarter);
                            activity.opponent = activty.opponent;
                            activity.opponentCar = activty.opponentCar;
                            activity.bonusCards = activty.bonusCards;
                            activity.cardsAreRandom = activty.cardsAreRandom;
                            Race.Drag.Drag_Quest dragActivity = new Race.Drag.Drag_Quest(activity);
                            dragActivity.raceMap = Race.Map.Create(Race.MapID.region_1_Illegal);
                            dragActivity.dragScript = new Race.Scripts.Drag.Quest_FirstExpert(dragActivity);
                            // Marking the feature as referenced when the race ends makes later
                            // expert drags skip this branch and go to the base handler.
                            activity.onRaceEnded += (result) =>
                            {
                                Progress.MetaData.GameMetaData.featureReference.SetRefereced(Progress.MetaData.GameFeature.race_expert_mode);
                            };
                            activity.winMoney = 1000;
                            activity.winExpa = 50;

                            // The quest replaces the current environment and returns, so the base
                            // handler never runs and the passed boosters are not used.
                            Environments.Race race = Environments.Race.Create(dragActivity);
                            LanteTra.Environment.ReplaceEnvironment(race);
                            return;
                        }
                    }
                    break;
            }
            // Other race types, and expert drags once the feature is referenced, use the base
            // start logic.
            base.StartRandomAcivity(activty, boosters);
        }

        public override void StartBossActivity(Activity_Boss activity, Boosters.Booster[] boosters)
        {
            base.StartBossActivity(activity, boosters);
        }

        public override void StartLadderAcivity(Activity_Ladder activty, Boosters.Booster[] boosters)
        {
            // The base handler runs first. The drag race is then built on the ladder activity's
            // own map, given the passed boosters, and pushed on top of the current environment
            // rather than replacing it.
            base.StartLadderAcivity(activty, boosters);

            Race.Drag.Drag_Ladder dragActivity = new Race.Drag.Drag_Ladder(activty, this);
            dragActivity.raceMap = Race.Map.Create(activty.map);
            dragActivity.dragScript = new Race.Scripts.Drag.Drag_Ladder(dragActivity);
            dragActivity.boosters = boosters;

            Environments.Race race = Environments.Race.Create(dragActivity);
            LanteTra.Environment.PushEnvironment(race);
        }
    }
}
