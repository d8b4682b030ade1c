/*
 * Quest step that counts drag race wins where the other car's race time is within threshold of the
 * winner's. It listens only to race end, and the threshold is formatted into the step's display
 * name.
 */
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using UnityEngine;
using DB.Events;

namespace DB.Progress.Quests.Steps.Race
{
    public class NeckAndNeck : Incremental
    {
        public readonly float threshold;
		
        public NeckAndNeck(Quest quest, float threshold, int needCount, int skipPrice)
            : base(quest, needCount, skipPrice)
        {
            className = "NeckAndNeck";
            this.threshold = threshold;
            name = Localization.GetFormatetString("quest.step.name.neckAndNeck",this.threshold);
        }

        public override void BindEvents()
        {
            Manager.onRaceEnded += RaceEnded;
            base.BindEvents();
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Manager.onRaceEnded -= RaceEnded;
        }

        private void RaceEnded(Race_Ending evnt)
        {
            var race = evnt.race as Drag_Base;
            // Losses are rejected before the drag check, so only wins are ever examined.
            if (!evnt.state.winner)
            {
                return;
            }
            if (race == null)
            {
                return;
            }

            // The first member is taken as the winner and the second as the other car; a null
            // second member ends the check without counting.
            var members = evnt.race.members;
            var winner = members[0];
            var loser = members[1];

            if (loser == null)
            {
                return;
            }

            // Example: other car 12.30 and winner 12.05 give a delta of 0.25, which counts with a
            // threshold of 0.3. The bound is inclusive.
            var timeDelta = loser.progress.raceTime - winner.progress.raceTime;
            if (timeDelta <= threshold)   
            {
                IncrementCount(1);
            }
        }
    }
}
