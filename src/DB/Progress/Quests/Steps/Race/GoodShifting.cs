/*
 * Quest step that adds one for every gear shift graded good in any drag race, regardless of race
 * type. Race start stores the drag race in targetRace and hooks its shift callback. Race end
 * clears targetRace when the ending race is that same one.
 */
using System;
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using DB.Physic.Car;
using DB.Events;

namespace DB.Progress.Quests.Steps.Race
{
    public class GoodShifting : Incremental
    {
        private DB.Race.Race targetRace;

        public GoodShifting(Quest quest, int needCount, int skipPrice) 
            : base(quest, needCount, skipPrice)
        {
            className = "GoodShifting";
            name = Localization.GetString("quest.step.name.goodShifting");
        }

        public override void BindEvents()
        {
            Manager.onRaceBagin += RaceBegin;
            Manager.onRaceEnded  -= RaceEnded;
            base.BindEvents();
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceBagin -= RaceBegin;
            Manager.onRaceEnded  -= RaceEnded;
        }

        private void RaceEnded(Race_Ending evnt)
        {
            // Reference comparison, so only the stored race clears the field.
            if (evnt.race == targetRace)
            {
                targetRace = null;
            }
        }

        private void RaceBegin(Race_Begin evnt)
        {
            var race = evnt.race as Drag_Base;
            if (race != null)
            {
                targetRace = race;
                race.onShifting += PlayerShifting;
            }
        }

        private void PlayerShifting (ShiftingState state)
        {
            // Only good counts; best shifts and other grades neither increment nor reset progress.
            if (state == ShiftingState.good)
            {
                IncrementCount(1);
            }
        }
    }
}
