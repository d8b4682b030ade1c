/*
 * Achievement that adds one for each race the player ends as winner, up to a target of 100. The
 * race-end listener is attached only while the achievement is not yet reached.
 */
using DB.Events;

namespace DB.Progress.Achivements.Race
{
    public class Winner : Incremental
    {
        public Winner()
            : base(AchivementId.race_winner, 100)
        {
        }

        protected override string GPS_ID
        {
            get { return "ACHIEVEMENT_ID_WINNER"; }
        }

        public override void BindEvents()
        {
            base.BindEvents();

            if (reached)
            {
                return;
            }

            Manager.onRaceEnded += RaceEnded;
        }

        protected override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnded;
        }

        private void RaceEnded(Race_Ending evnt)
        {
            // The winner flag comes from the ending state, so a lost race leaves the count
            // unchanged.
            if (evnt.state.winner)
            {
                IncrementCount(1);
            }
        }
    }
}
