/*
 * A counting quest step that adds one for each won race where the first race member's heatingState
 * ended at or below threshold. The name shows threshold as a rounded percent, so 0.3 becomes 30.
 */
namespace DB.Progress.Quests.Steps.Race
{
    public class WinNoHeating : Incremental
    {
        private float threshold;

        public WinNoHeating(Quest quest, float threshold, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            this.threshold = threshold;

            className = "WinNoHeating";

            name = LanteTra.Localization.GetFormatetString("quest.step.name.winNoHeat", (int)(this.threshold * 100.0f + 0.5f));
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onRaceEnded += RaceEnd;
        }

        private void RaceEnd(DB.Events.Race_Ending evnt)
        {
            // Any race type counts here; only the win and the heating value are checked.
            if (evnt.state.winner && evnt.race.members[0].progress.heatingState <= threshold)
            {
                IncrementCount(1);
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onRaceEnded -= RaceEnd;
        }
    }
}
