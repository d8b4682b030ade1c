/*
 * Two quest steps count drag-race starts. Once bound, each race-begin event attaches the step's
 * handler to that race's onStarting event, if the race is a Drag_Base. Each start reported as
 * best, or as good for the second class, adds one to the step's count toward needCount. Races of
 * any other type are ignored.
 */
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using DB.Physic.Car;
using DB.Events;

namespace DB.Progress.Quests.Steps.Race
{
    public class DragBestStarting : Incremental
    {
        /// <summary>
        /// When true, this step needs best starts in a row: the localized name changes, and any
        /// other start calls ResetValue.
        /// </summary>
        private bool atRow;

        public DragBestStarting(Quest quest, int needCount, bool atRow, int skipPrice) 
            : base(quest, needCount, skipPrice)
        {
            className = "DragBestStarting";
            this.atRow = atRow;
            if (this.atRow)
            {
                name = Localization.GetString("quest.step.name.bestStartingRow");
            }
            else
            {
                name = Localization.GetString("quest.step.name.bestStarting");
            }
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
                // The handler is attached per race, so the step only hears starts of races that
                // begin while its events are bound.
                race.onStarting += RaceStarting;
            }
        }

        private void RaceStarting(ShiftingState state)
        {
            if (state == ShiftingState.best)
            {
                IncrementCount(1);
            }
            else if (atRow)
            {
                // In row mode, a start such as good, or any other non-best state, calls
                // ResetValue, so a streak of best starts is broken.
                ResetValue();
            }
        }
    }

    public class DragGoodStarting : Incremental
    {
        public DragGoodStarting(Quest quest, int needCount, int skipPrice) 
            : base(quest, needCount, skipPrice)
        {
            className = "DragGoodStarting";
            name = Localization.GetString("quest.step.name.goodStarting");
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
                race.onStarting += RaceStarting;
            }
        }

        private void RaceStarting(ShiftingState state)
        {
            // Only the good state counts here. Best starts do not increment this step, and no
            // state resets it.
            if (state == ShiftingState.good)
            {
                IncrementCount(1);
            }
        }
    }
}
