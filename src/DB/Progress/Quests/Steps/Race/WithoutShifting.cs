/*
 * Quest step that counts race wins in which no shift was graded best or good. It is judged only
 * from the race-end state, so it is not limited to drag races.
 */
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using DB.Physic.Car;
using UnityEngine;
using DB.Events;

namespace DB.Progress.Quests.Steps.Race
{
    public class WithoutShifting : Incremental
    {
        public readonly QuestStep.RaceTypeFilter raceFilter;

        public WithoutShifting(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter, int skipPrice) 
            : base(quest, needCount, skipPrice)
        {
            className = "WithoutShifting";
            this.raceFilter = raceFilter;
            // Only the any filter is accepted; any other filter throws NotImplementedException at
            // construction.
            switch (raceFilter)
            {
                case QuestStep.RaceTypeFilter.any:
                    name = Localization.GetString("quest.step.name.winWithoutShifting");
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }

        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onRaceEnded += RaceEnd;
        }

        private void RaceEnd(Race_Ending evnt)
        {
            // Shifts graded below good do not disqualify the win; only the best and good counts
            // must both be zero.
            if (evnt.state.winner && evnt.state.shiftingBest == 0 && evnt.state.shiftingGood == 0)
            {
                IncrementCount(1);
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnd;
        }
    }
}
