/*
 * Quest step that counts drag races, filtered by raceFilter, in which every gear shift was graded
 * exactly good. Race start clears conditionPerformed. It then sets the flag true only for drag
 * races that pass CheckRaceType, after hooking the shift callback. Any grade other than good,
 * including best, clears the flag, and race end increments while it is still true.
 */
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using DB.Physic.Car;
using UnityEngine;
using DB.Events;

namespace DB.Progress.Quests.Steps.Race
{
    public class OnlyGoodShift : Incremental
    {
        public readonly QuestStep.RaceTypeFilter raceFilter;

        private bool conditionPerformed;

        public OnlyGoodShift(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter, int skipPrice) 
            : base(quest, needCount,skipPrice)
        {
            className = "OnlyGoodShift";
            this.raceFilter = raceFilter;
            // Only drag_expert is supported; any other filter throws from the constructor, so
            // quest data must use that value.
            switch (raceFilter)
            {
                case QuestStep.RaceTypeFilter.drag_expert:
                    name = Localization.GetString("quest.step.name.onlyGoodShiftExpert");
                    break;
                default:
                    throw new System.Exception("Not implement race type " + raceFilter);
            }
        }

        public override void BindEvents()
        {
            Manager.onRaceBagin += RaceBegin;
            Manager.onRaceEnded += RaceEnded;
            base.BindEvents();
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceBagin -= RaceBegin;
            Manager.onRaceEnded -= RaceEnded;
        }

        private void RaceBegin(Race_Begin evnt)
        {
            // Cleared first so that a non-drag or filtered-out race cannot inherit a true flag
            // from an earlier race.
            conditionPerformed = false;

            var race = evnt.race as Drag_Base;
            if (race != null)
            {
                if (!CheckRaceType(race, raceFilter))
                {
                    return;
                }

                race.onShifting += Shifting;
                conditionPerformed = true;
            }
        }

        private void Shifting(ShiftingState state)
        {
            if (state != ShiftingState.good)
            {
                conditionPerformed = false;
            }
        }

        private void RaceEnded(Race_Ending evnt)
        {
            var race = evnt.race as Drag_Base;
            if (race != null && conditionPerformed)
            {
                IncrementCount(1);
            }
        }
    }
}
