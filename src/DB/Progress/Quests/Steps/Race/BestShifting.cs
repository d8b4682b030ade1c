/*
 * Quest step that counts gear shifts graded best in drag races. On each race start it keeps the
 * drag race in targetRace and checks it against raceFilter through the base CheckRaceType. Only
 * for matching races does it subscribe to that race's shift callback. The race-end handler clears
 * targetRace when the same race finishes. With inRow set, any shift graded other than best calls
 * ResetValue, so the count has to be built in an unbroken streak.
 */
using System;
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using DB.Physic.Car;
using DB.Events;


namespace DB.Progress.Quests.Steps.Race
{
    public class BestShifting : Incremental
    {
        public readonly bool inRow;
        public readonly QuestStep.RaceTypeFilter raceFilter;
        private DB.Race.Race targetRace;

        public BestShifting(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter = QuestStep.RaceTypeFilter.any,  bool inRow = false, int skipPrice = -1) 
            : base(quest, needCount, skipPrice)
        {
            className = "BestShifting";
            this.inRow = inRow;
            this.raceFilter = raceFilter;

            // Only any and drag_expert assign a display name here; other filter values leave name
            // unassigned by this constructor.
            switch (raceFilter)
            {
                case QuestStep.RaceTypeFilter.any:
                    name = inRow ? Localization.GetString("quest.step.name.bestShiftingRow") : Localization.GetString("quest.step.name.bestShifting");
                    break;
                case QuestStep.RaceTypeFilter.drag_expert:
                    name = Localization.GetString("quest.step.name.bestShiftingExpert");
                    break;
            }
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

                if(!CheckRaceType(targetRace, raceFilter))
                {
                    return;
                }

                targetRace = race;
                race.onShifting += PlayerShifting;
            }
        }

        private void PlayerShifting (ShiftingState state)
        {
            // Without inRow, non-best shifts are simply ignored. With inRow, a sequence of best,
            // best, good increments twice and then calls ResetValue, so the streak starts over.
            if (state == ShiftingState.best)
            {
                IncrementCount(1);
            }
            else if (inRow)
            {
                ResetValue();
            }
        }
    }
}
