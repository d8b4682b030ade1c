/*
 * A quest step that completes on the first car paint-applied event it hears. BindEvents adds the
 * handler to the shared event manager after the base binding, and UnbindEvents removes it, so the
 * two calls come in pairs.
 */
namespace DB.Progress.Quests.Steps.Car
{
    public class ChangePaint: SingleStep
    {
        public ChangePaint(Quest quest, int skipPrice) : base(quest, skipPrice)
        {
            className = "ChangePaint";

            name = LanteTra.Localization.GetFormatetString("quest.step.name.carPainting");
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onCarPaintChanged += CarPaintChanged;
        }

        private void CarPaintChanged(DB.Events.Cars_PaintApplayed evnt)
        {
            // A finished step ignores further paint events, so Complited is not called again.
            if(complited)
            {
                return;
            }

            Complited(false);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onCarPaintChanged -= CarPaintChanged;
        }
    }
}
