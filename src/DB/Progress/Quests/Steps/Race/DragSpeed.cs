/*
 * Quest step that tracks the speed reached when winning a drag race, optionally limited to
 * half-length races. The constructor builds a localized name from the target, converted to rounded
 * km/h. BindEvents subscribes RaceEnded, which filters by car ownership, race length and victory
 * before passing the event's speed to the inherited SetTime. UnbindEvents must remove that same
 * handler.
 */
using DB.Race.Drag;
using DB.Cars;

namespace DB.Progress.Quests.Steps.Race
{
    public class DragSpeed : Timing
    {
        private RaceLengthFilter lengthFilter;

        public DragSpeed(Quest quest, float startSpeed, float targetSpeed, RaceLengthFilter lengthFilter, int skipPrice) :
            base(quest, startSpeed, targetSpeed, skipPrice)
        {
            className = "DragSpeed";
            this.lengthFilter = lengthFilter;

            // Multiplying by 3.6 and adding 0.5 before truncation rounds positive values to the
            // nearest integer: 27.8 becomes 100.08, then 100.58, then 100.
            int targetSpeedKmHours = (int)(targetSpeed * 3.6 + 0.5);

            if (lengthFilter == RaceLengthFilter.half)
            {
                name = LanteTra.Localization.GetFormatetString("quest.step.name.winDragSpeedHalf", targetSpeedKmHours);
            }
            else
            {
                name = LanteTra.Localization.GetFormatetString("quest.step.name.winDragSpeed", targetSpeedKmHours);
            }
        }

        public override string prorgessString
        {
            get
            {
                // Uses the same 3.6 scaling and rounding as the name, so progress and target are
                // shown in the same units.
                return GetProgressString_Current((int)(bestTime * 3.6f + 0.5f));
            }
        }

        public override int realSkipPrice
        {
            get
            {
                return skipPrice;
            }
        }

        public override void BindEvents()
        {
            base.BindEvents();
            DB.Events.Manager.onRaceEnded += RaceEnded;
        }

        private void RaceEnded(DB.Events.Race_Ending evnt)
        {
            if (!DB.Cars.Car.IsOwned(evnt.race.members[0].car.prefab.model))
            {
                return;
            }

            if (!CheckRaceLength(evnt.race.activity, lengthFilter)) return;

            if (evnt.race is Drag_Base && evnt.state.winner)
            {
                SetTime(evnt.state.speed);
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            DB.Events.Manager.onRaceEnded -= RaceEnded;
        }
    }
}
