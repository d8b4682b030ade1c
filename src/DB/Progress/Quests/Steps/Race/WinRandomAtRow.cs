/*
 * A counting quest step for a run of consecutive wins in random-activity races: each win adds one,
 * and each loss calls ResetValue so the count starts over.
 */
namespace DB.Progress.Quests.Steps.Race
{
    public class WinRandomAtRow : Incremental
    {
        public WinRandomAtRow(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "WinRandomAtRow";
            name = LanteTra.Localization.GetFormatetString("quest.step.name.winAtRow", needCount);
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onRaceEnded += RaceEnd;
        }

        private void RaceEnd(DB.Events.Race_Ending evnt)
        {
            // Races with other activities neither add to the run nor break it, so a win, a loss
            // outside random races and another win count as two.
            if(evnt.race.activity is Activty.Activity_Random)
            {
                if(evnt.state.winner == true)
                {
                    IncrementCount(1);
                }
                else
                {
                    ResetValue();
                }
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onRaceEnded -= RaceEnd;
        }
    }
}
