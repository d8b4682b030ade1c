/*
 * A counting quest step that adds one for each won race that passes CheckRaceType for raceFilter
 * and in which the first member's engine has nitroHandicap set. Only the any and drag_expert
 * filters are accepted, each with its own name text.
 */
using DB.Race.Drag;

namespace DB.Progress.Quests.Steps.Race
{
    public class WinWithoutNitro : Incremental
    {
        private RaceTypeFilter raceFilter;

        public WinWithoutNitro(Quest quest, int needCount, RaceTypeFilter raceFilter, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "WinWithoutNitro";

            this.raceFilter = raceFilter;

            switch (raceFilter)
            {
                case RaceTypeFilter.any: name = LanteTra.Localization.GetFormatetString("quest.step.name.withoutNO", needCount); break;
                case RaceTypeFilter.drag_expert: name = LanteTra.Localization.GetFormatetString("quest.step.name.withoutNODrag", needCount);
                    break;

                // Any other filter throws in the constructor, so such a step is never built.
                default: throw new System.Exception("No impelement for race type " + raceFilter);
            }
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onRaceEnded += RaceEnd;
        }

        private void RaceEnd(DB.Events.Race_Ending evnt)
        {
            // The race type is checked before the win and the engine flag.
            if (!CheckRaceType(evnt.race, raceFilter)) return;

            if (evnt.state.winner && evnt.race.members[0].physic.engine.nitroHandicap)
            {
                IncrementCount(1);
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onRaceEnded -= RaceEnd;
        }
    }
}
