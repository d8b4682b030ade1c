/*
 * A counting quest step that adds one each time a drag race reports tire heating at or above
 * threshold. On each race start it attaches a handler to that race's heating-finished event, and
 * races that are not drag races are skipped.
 */
using DB.Race.Drag;

namespace DB.Progress.Quests.Steps.Race
{
    public class TireHeating: Incremental
    {
        private float threshold;

        public TireHeating(Quest quest, float threshold, int needCount, int skipPrice = -1) : base(quest, needCount, skipPrice)
        {
            className = "TireHeating";
            this.threshold = threshold;

            // The name shows threshold as a rounded percent: 0.755 gives 75.5 + 0.5 = 76.
            name = LanteTra.Localization.GetFormatetString("quest.step.name.tireHeat", (int)(this.threshold * 100.0f + 0.5f));
        }

        public override void BindEvents()
        {
            DB.Events.Manager.onRaceBagin += RaceBegin;

            base.BindEvents();
        }

        private void RaceBegin(DB.Events.Race_Begin evnt)
        {
            Drag_Base drag = evnt.race as Drag_Base;

            if(drag != null)
            {
                // This handler is attached to the race object, not to the event manager.
                drag.onHeatingComplited += (float progress) =>
                {
                    if(progress >= threshold)
                    {
                        UnityEngine.Debug.Log("ПРогерв отличный!");
                        IncrementCount(1);
                    }
                };
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onRaceBagin -= RaceBegin;
        }
    }
}
