/*
 * A quest step that completes on the first car styling-applied event it hears. BindEvents adds the
 * handler to the shared event manager after the base binding, and UnbindEvents removes it, so the
 * two calls come in pairs.
 */
namespace DB.Progress.Quests.Steps.Car
{
    public class ChangeStyling : SingleStep
    {
        public ChangeStyling(Quest quest, int skipPrice) : base(quest, skipPrice)
        {
            className = "ChangeStyling";

            name = LanteTra.Localization.GetFormatetString("quest.step.name.carStyling");
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onCarStylingChanged += StylingChanged;
        }

        private void StylingChanged(DB.Events.Cars_StylingApplayed evnt)
        {
            // A finished step ignores further styling events, so Complited is not called again.
            if (complited)
            {
                return;
            }

            Complited(false);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onCarStylingChanged -= StylingChanged;
        }
    }
}
