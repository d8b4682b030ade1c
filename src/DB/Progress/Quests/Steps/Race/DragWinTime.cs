/*
 * Quest step that tracks the race time of won drag races, optionally limited to half-length races.
 * AfterCreate seeds the tracked time through SetTime before any race runs. The RaceEnded handler,
 * subscribed in BindEvents and removed in UnbindEvents, then passes the raceTime of each
 * qualifying win to SetTime.
 */
using DB.Race.Drag;
using DB.Cars;

namespace DB.Progress.Quests.Steps.Race
{
    public class DragWinTime : Timing
    {
        private RaceLengthFilter lengthFilter;

        public DragWinTime(Quest quest, float startTime, float targetTime, RaceLengthFilter lengthFilter, int skipPrice) :
            base(quest, startTime, targetTime, skipPrice)
        {
            className = "DragWinTime";
            this.lengthFilter = lengthFilter;

            // Unlike in DragSpeed, the target time goes into the localized name without
            // conversion.
            if(lengthFilter == RaceLengthFilter.half)
            {
                name = LanteTra.Localization.GetFormatetString("quest.step.name.winDragTimeHalf", targetTime);
            }
            else
            {
                name = LanteTra.Localization.GetFormatetString("quest.step.name.winDragTime", targetTime);
            }
        }

        public override int realSkipPrice
        {
            get
            {
                return skipPrice;
            }
        }

        public override void AfterCreate()
        {
            base.AfterCreate();

            float startTime = 16.6f;
            // Without a selected car the fixed 16.6 is used. Otherwise element 5 of that car's
            // drag time history is used, which requires at least six entries.
            if (DB.Cars.Car.selected != null) startTime = DB.Cars.Car.selected.historyDragTime[5];

            SetTime(startTime);
        }

        public override void BindEvents()
        {
            base.BindEvents();
            DB.Events.Manager.onRaceEnded += RaceEnded;
        }

        private void RaceEnded(DB.Events.Race_Ending evnt)
        {
            if(!DB.Cars.Car.IsOwned(evnt.race.members[0].car.prefab.model))
            {
                return;
            }

            if(!CheckRaceLength(evnt.race.activity, lengthFilter)) return;

            // Non-drag races and lost races never reach SetTime.
            if(evnt.race is Drag_Base && evnt.state.winner)
            {
                SetTime(evnt.state.raceTime);
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            DB.Events.Manager.onRaceEnded -= RaceEnded;
        }
    }
}
