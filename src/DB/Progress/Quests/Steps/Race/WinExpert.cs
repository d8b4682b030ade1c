/*
 * A counting quest step that adds one for each won drag race run in expert mode whose activity
 * passes CheckRaceLength for the stored lengthFilter. The filter also picks the step's name text:
 * the half key for RaceLengthFilter.half and the any key for every other value.
 */
using DB.Race.Drag;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinExpert : Incremental
    {
        private RaceLengthFilter lengthFilter;

        public WinExpert(Quest quest, RaceLengthFilter lengthFilter, int needCount, int skipPrice):
            base(quest, needCount, skipPrice)
        {
            className = "WinExpert";

            this.lengthFilter = lengthFilter;

            if (lengthFilter == RaceLengthFilter.half)
            {
                name = LanteTra.Localization.GetFormatetString("quest.step.name.winExpert.half", needCount);
            }
            else
            {
                name = LanteTra.Localization.GetFormatetString("quest.step.name.winExpert.any", needCount);
            }
        }

        public override void BindEvents()
        {
            base.BindEvents();
            DB.Events.Manager.onRaceEnded += RaceEnd;
        }
        
        private void RaceEnd(DB.Events.Race_Ending evnt)
        {
            Drag_Base drag = evnt.race as Drag_Base;

            // Any failed check returns before the count changes: a loss, a race that is not a drag
            // race, a mode other than expert, or a length the filter rejects.
            if (!evnt.state.winner) return;
            if (drag == null) return;
            if (drag.mode != DragRaceMode.expert) return;
            if (!CheckRaceLength(evnt.race.activity, lengthFilter)) return;

            IncrementCount(1);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            DB.Events.Manager.onRaceEnded -= RaceEnd;
        }
    }
}
