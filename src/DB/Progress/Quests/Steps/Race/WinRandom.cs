/*
 * A counting quest step that adds one for each won race whose activity is Activity_Random; losses
 * and other activities leave the count as it is. The handler listens to the race-ended event
 * between BindEvents and UnbindEvents.
 */
namespace DB.Progress.Quests.Steps.Race
{
    public class WinRandom : Incremental
    {
        public WinRandom(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "WinRandom";
            name = LanteTra.Localization.GetFormatetString("quest.step.name.winRandom", needCount);
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onRaceEnded += RaceEnd;
        }

        private void RaceEnd(DB.Events.Race_Ending evnt)
        {
            if(evnt.state.winner && evnt.race.activity is Activty.Activity_Random)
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
