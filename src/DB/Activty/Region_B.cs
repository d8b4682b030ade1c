/*
 * Configures the second region: reward data, icon and random-activity positions, its definition
 * file, the random race pool, maps chosen by race length, and the car filter. Random activities
 * start through the base Region unchanged. Ladder starts run the base logic and then push a drag
 * race environment built on the ladder's map.
 */
using System;

using UnityEngine;
using DB.GUI.Popup;
using LanteTra;
using DB.Cars;

namespace DB.Activty
{
    public class Region_B : Region
    {
        /// <summary>
        /// Four race types, each listed once, offered at every ladder level.
        /// </summary>
        private RaceDefinition[] randomTypes;
        private Race.MapID[] quarterMaps;
        private Race.MapID[] halfMaps;

        public Region_B() : base(RegionID.region_b)
        {
            randomRewardMoney = new RandomRewardData(550, 200);
            ladderIconPosition = new Vector2(-75.60f, 16.20f);
            bossIconPosition = new Vector2(-50.30f, 15.70f);
            SetRandomActivityLength(2);
            randomActivityPositions[0] = new Vector2(-58.22f, 6.30f);
            randomActivityPositions[1] = new Vector2(-66.10f, 18.20f);
            ParseDifiniction("regions/region.2");

            randomTypes = new RaceDefinition[] {RaceDefinition.drag_402, RaceDefinition.drag_804, RaceDefinition.expert_402, RaceDefinition.expert_804};
            quarterMaps = new Race.MapID[] {Race.MapID.region_1_Illegal, Race.MapID.region_1_Docks, Race.MapID.region_2_MountinRoad};
            halfMaps = new Race.MapID[] {Race.MapID.region_2_MountinRoad};
        }

        protected override RaceDefinition[] RandomRaceTypes()
        {
            return randomTypes;
        }

        protected override Race.MapID[] GetRandomActivityAvailableMap(Activity_Random activity)
        {
            // Quarter length gets three maps and half gets only the mountain road. Any other
            // length falls back to the quarter list.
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
            // Classes A and B qualify for any activity. A boss activity also accepts one extra
            // model outside those classes.
            if (car.prefab.carClass == CarClass.A || car.prefab.carClass == CarClass.B)
                return true;
            if (targetActivity is Activity_Boss && car.prefab.model == Physic.Car.ModelsID.BMW_M3)
                return true;
            return false;
        }

        public override void StartBossActivity(Activity_Boss activity, Boosters.Booster[] boosters)
        {
            base.StartBossActivity(activity, boosters);
        }

        public override void StartLadderAcivity(Activity_Ladder activty, Boosters.Booster[] boosters)
        {
            // The base handler runs before the drag race is built on the ladder's map, given the
            // boosters, and pushed over the current environment.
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
