/*
 * Quest step that counts drag races finished with a perfect run, meaning the start and every gear
 * shift were graded best. perfectRace is set true when a drag race begins and its start and shift
 * callbacks are hooked. Any non-best grade clears the flag, and the race-end handler adds one only
 * if the flag is still true for a drag race.
 */
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using DB.Events;
using DB.Physic.Car;


namespace DB.Progress.Quests.Steps.Race
{    
    public class DragPerfectRace : Incremental
    {
        private bool perfectRace;

        public DragPerfectRace(Quest quest, int needCount, int skipPrice) 
			: base(quest, needCount, skipPrice)
        {
            className = "DragPerfectRace";
            name =  Localization.GetString("quest.step.name.perfectRace");
        }

        public override void BindEvents()
        {
            Manager.onRaceBagin += RaceBegin;
            Manager.onRaceEnded += RaceEnded;
            base.BindEvents();
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceBagin -= RaceBegin;
            Manager.onRaceEnded -= RaceEnded;
        }

        private void RaceBegin(Race_Begin evnt)
        {
			var race = evnt.race as Drag_Base;
			if (race != null)
			{
				race.onStarting += RaceStarting;
				race.onShifting += Shifting;
				// Set after hooking and before any grade can arrive. A drag race that reports only
				// best grades, or none, still counts when it ends.
				perfectRace = true;
			}
        }

        private void Shifting(ShiftingState state)
        {
            if (state != ShiftingState.best)
            {
                perfectRace = false;
            }
        }

        private void RaceStarting(ShiftingState state)
        {
            if (state != ShiftingState.best) perfectRace = false;
        }

        private void RaceEnded(Race_Ending evnt)
        {
			var race = evnt.race as Drag_Base;
			if (race != null && perfectRace)
            {
                IncrementCount(1);
            }
        }
    }
}
