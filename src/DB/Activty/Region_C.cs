/*
 * Configures the third region: reward data, icon positions, three random-activity slots, its
 * definition file, a random pool that adds roll-on drags, and maps chosen by race type and length.
 * Cars are limited to classes B and C, with no boss exception. A random roll-on drag becomes a
 * one-off introductory quest until the roll-on feature is marked as referenced. Every other random
 * race, and every ladder race, follows the same base-then-push path as the other regions.
 */
using System;

using UnityEngine;
using DB.GUI.Popup;
using LanteTra;
using DB.Cars;

namespace DB.Activty
{
    public class Region_C : Region
    {
        /// <summary>
        /// rollon_402 is listed twice, so two of the six entries are roll-on drags.
        /// </summary>
        private RaceDefinition[] randomTypes;
        private Race.MapID[] quarterMaps;
        private Race.MapID[] halfMaps;
        /// <summary>
        /// Roll-on races only ever use region_1_Illegal.
        /// </summary>
        private Race.MapID[] rollonMaps;

        public Region_C() : base(RegionID.region_c)
        {
            randomRewardMoney = new RandomRewardData(780, 300);
            ladderIconPosition = new Vector2(-150.60f, 22.70f);
            bossIconPosition = new Vector2(-143.30f, 29.50f);
            // Three slots here, matching the three positions written next.
            SetRandomActivityLength(3);
            randomActivityPositions[0] = new Vector2(-158.7f, 26.2f);
            randomActivityPositions[1] = new Vector2(-152.6f, 31.4f);
            randomActivityPositions[2] = new Vector2(-134.6f, 20.7f);
            ParseDifiniction("regions/region.3");

            randomTypes = new RaceDefinition[] {
                RaceDefinition.drag_402, RaceDefinition.drag_804,
                RaceDefinition.expert_402, RaceDefinition.expert_804,
                RaceDefinition.rollon_402, RaceDefinition.rollon_402
            };
            quarterMaps = new Race.MapID[] {Race.MapID.region_1_Illegal, Race.MapID.region_1_Docks, Race.MapID.region_2_MountinRoad};
            halfMaps = new Race.MapID[] {Race.MapID.region_2_MountinRoad};
            rollonMaps = new Race.MapID[] {Race.MapID.region_1_Illegal};
        }

        protected override RaceDefinition[] RandomRaceTypes()
        {
            return randomTypes;
        }

        protected override Race.MapID[] GetRandomActivityAvailableMap(Activity_Random activity)
        {
            // The roll-on check comes before the length switch, so a roll-on race of any length
            // gets rollonMaps. A half-length race of any other type gets only the mountain road.
            if (activity.raceDefinition.type == RaceType.rollon_drag)
                return rollonMaps;
            switch(activity.raceDefinition.length)
            {
                case RaceLength.quarter:
                    return quarterMaps;

                case RaceLength.half:
                    return halfMaps;
            }
            return quarterMaps;
        }

        public override bool CheckCarAvailable(Car car, Activity targetActivity)
        {
            // Only the car class matters. targetActivity is ignored, so boss activities get no
            // extra model.
            return car.prefab.carClass == CarClass.B || car.prefab.carClass == CarClass.C;
        }

        public override void StartRandomAcivity(Activity_Random activty, Boosters.Booster[] boosters)
        {
            switch (activty.raceDefinition.type)
            {
                case RaceType.rollon_drag:
                    {
                        // While the roll-on feature still needs a reference, a random roll-on drag
                        // becomes an introductory quest. Opponent, opponent car and cards are
                        // copied, length is forced to quarter on region_1_Illegal with the
                        // Quest_FirstRollon script, and rewards are fixed at 2000 money and 75
                        // experience.
                        if (Progress.MetaData.GameMetaData.featureReference.NeedReference(Progress.MetaData.GameFeature.race_rollon_mode))
                        {
                            Activity activity = new Activity();
                            activity.raceDefinition = new RaceDefinition(RaceType.rollon_drag, RaceLength.quarter);
                            activity.opponent = activty.opponent;
                            activity.opponentCar = activty.opponentCar;
                            activity.bonusCards = activty.bonusCards;
                            activity.cardsAreRandom = activty.cardsAreRandom;
                            Race.Drag.Drag_Quest dragActivity = new Race.Drag.Drag_Quest(activity);
                            dragActivity.raceMap = Race.Map.Create(Race.MapID.region_1_Illegal);
                            dragActivity.dragScript = new Race.Scripts.Drag.Quest_FirstRollon(dragActivity);
                            // The feature is marked once this race ends, so later roll-on drags
                            // fall through to the base handler.
                            activity.onRaceEnded += (result) =>
                            {
                                Progress.MetaData.GameMetaData.featureReference.SetRefereced(Progress.MetaData.GameFeature.race_rollon_mode);
                            };
                            activity.winMoney = 2000;
                            activity.winExpa = 75;

                            Environments.Race race = Environments.Race.Create(dragActivity);
                            // Replaces the current environment and returns without the base call,
                            // and the boosters are not passed to the quest.
                            LanteTra.Environment.ReplaceEnvironment(race);
                            return;
                        }
                    }
                    break;
            }
            // Other race types, and roll-on drags once the feature is referenced, use the base
            // start logic.
            base.StartRandomAcivity(activty, boosters);
        }

        public override void StartBossActivity(Activity_Boss activity, Boosters.Booster[] boosters)
        {
            base.StartBossActivity(activity, boosters);
        }

        public override void StartLadderAcivity(Activity_Ladder activty, Boosters.Booster[] boosters)
        {
            // Base handler first, then a drag race on the ladder's map with the passed boosters,
            // pushed over the current environment.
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
