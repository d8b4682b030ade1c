/*
 * A quest step that completes on the first car wheel-applied event it hears. BindEvents adds the
 * handler to the shared event manager after the base binding, and UnbindEvents removes it, so the
 * two calls come in pairs.
 */
namespace DB.Progress.Quests.Steps.Car
{
    public class ChangeWhells : SingleStep
    {
        public ChangeWhells(Quest quest, int skipPrice) : base(quest, skipPrice)
        {
            className = "ChangeWhells";

            name = LanteTra.Localization.GetFormatetString("quest.step.name.carWheels");
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onCarWheelChanged += WheelChanged;
        }

        private void WheelChanged(DB.Events.Cars_WheelApplayed obj)
        {
            // A finished step ignores further wheel events, so Complited is not called again.
            if (complited)
            {
                return;
            }

            Complited(false);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onCarWheelChanged -= WheelChanged;
        }
    }
}
