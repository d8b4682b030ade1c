/*
 * A counting quest step that adds one for each won drag race whose mode is DragRaceMode.rollon. It
 * listens to the race-ended event between BindEvents and UnbindEvents.
 */
using DB.Race.Drag;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinRollon : Incremental
    {
        public WinRollon(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "WinRollon";
            name = LanteTra.Localization.GetFormatetString("quest.step.name.winRollon", needCount);
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onRaceEnded += RaceEnd;
        }
        
        private void RaceEnd(DB.Events.Race_Ending evnt)
        {
            Drag_Base drag = evnt.race as Drag_Base;

            // Losses, races that are not drag races and other drag modes return before the count
            // changes.
            if (!evnt.state.winner) return;
            if (drag == null) return;
            if (drag.mode != DragRaceMode.rollon) return;

            IncrementCount(1);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            DB.Events.Manager.onRaceEnded -= RaceEnd;
        }
    }
}
