/*
 * Quest step that counts drag starts graded best that follow a tire heat of at least 0.99. Each
 * drag race start resets bestHeating and hooks the race's heating and starting callbacks. The
 * heating handler sets the flag, and the starting handler increments when the flag is set and the
 * start grade is best.
 */
using DB.Events;
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using DB.Physic.Car;

namespace DB.Progress.Quests.Steps.Race
{
    public class DragBestStartingAndHeating : Incremental
    {
        private bool bestHeating;

        public DragBestStartingAndHeating(Quest quest, int needCount, int skipPrice) 
            : base(quest, needCount, skipPrice)
        {
            className = "DragBestStartingAndHeating";
            name = Localization.GetString("quest.step.name.heatAndStart");
        }

        public override void BindEvents()
        {
            Manager.onRaceBagin += RaceBegin;
            base.BindEvents();
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceBagin -= RaceBegin;
        }

        private void RaceBegin(Race_Begin evnt)
        {
            var race = evnt.race as Drag_Base;
            if (race != null)
            {
                // Reset for each race, so a good heat in an earlier race cannot qualify this
                // race's start.
                bestHeating = false;
                race.onStarting += RaceStarting;
                race.onHeatingComplited += DragRace_onHeatingComplited;
            }
        }

        private void DragRace_onHeatingComplited(float heatProgress)
        {
            // Inclusive bound: a heat progress of exactly 0.99 qualifies, while 0.98 leaves the
            // flag false.
            if (heatProgress >= 0.99f) bestHeating = true;
        }

        private void RaceStarting(ShiftingState state)
        {
            if (state == ShiftingState.best && bestHeating)
            {
                IncrementCount(1);
            }
        }
    }
}
