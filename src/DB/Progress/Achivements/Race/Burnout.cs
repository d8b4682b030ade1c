/*
 * Achievement counter that adds one for each drag race whose tire heating finishes above three
 * quarters, up to a target of 50. It listens for race starts and, for drag races only, hooks that
 * race's heating-complete callback.
 */
using DB.Events;
using DB.Race;
using DB.Race.Drag;
using DB.Progress.Statistic;

namespace DB.Progress.Achivements.Race
{
    public class Burnout : Incremental
    {
        public Burnout()
            : base(AchivementId.race_burnout, 50)
        {
        }

        protected override string GPS_ID
        {
            get { return "ACHIEVEMENT_ID_BURNOUT"; }
        }

        public override void BindEvents()
        {
            base.BindEvents();

			// Once reached, no race listener is attached, so a finished achievement stops
			// counting.
			if (reached)
			{
				return;
			}

            Events.Manager.onRaceBagin += RaceBegin;
        }

        protected override void UnbindEvents()
        {
            base.UnbindEvents();
            Events.Manager.onRaceBagin -= RaceBegin;
        }

        private void RaceBegin(Race_Begin evnt)
        {
            var race = evnt.race as Drag_Base;
            if (race != null)
            {
                race.onHeatingComplited += TireHeatingComplited;
            }
        }

        private void TireHeatingComplited(float progress)
        {
            // The comparison is strict, so a heating progress of exactly 0.75 does not count.
            if (progress > 0.75f)
            {
                IncrementCount(1);
            }
        }
    }
}
