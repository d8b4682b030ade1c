/*
 * Quest step that adds one for each booster use whose member's race passes the raceFilter check.
 * The private constructor sets the shared fields, and the two public constructors choose the
 * filter and the display name.
 */
using System;
using LanteTra;
using DB.Events;

namespace DB.Progress.Quests.Steps.Resources
{
    public class SpendBoosters : Incremental
    {
        private QuestStep.RaceTypeFilter raceFilter;

        /// <summary>
        /// The trailing bool only separates this signature from the public four-argument one and is
        /// not read. Both public constructors chain here.
        /// </summary>
        private SpendBoosters(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter, int skipPrice, bool reserv)
            : base(quest, needCount, skipPrice)
        {
            className = "SpendBooster";
            this.raceFilter = raceFilter;
        }

        public SpendBoosters(Quest quest, int needCount, int skipPrice)
            : this(quest, needCount, QuestStep.RaceTypeFilter.any, skipPrice, false)
        {
            name = Localization.GetString("quest.step.name.spendBoosters");
        }

        public SpendBoosters(Quest quest, int needCount, QuestStep.RaceTypeFilter raceFilter, int skipPrice) 
            : this(quest, needCount, raceFilter, skipPrice, false)
        {
            // Only drag_expert sets a name; other filters leave it unassigned by this constructor.
            switch (raceFilter)
            {
                case QuestStep.RaceTypeFilter.drag_expert:
                    name = Localization.GetString("quest.step.name.spendBoosters.expert");
                    break;
            }
        }

        public override void BindEvents()
        {
            base.BindEvents();
            Manager.onBooster_Using += BoosterUsing;
        }

        private void BoosterUsing(Booster_Using evnt)
        {
            // The filter is checked against the race of the member that used the booster, so a use
            // counts only in a matching race.
            if(!CheckRaceType(evnt.member.race, raceFilter)) return;

            IncrementCount(1);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onBooster_Using -= BoosterUsing;
        }
    }
}
