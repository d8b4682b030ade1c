/*
 * Two quest steps that count drag race wins by launch quality, each in one mode. ExpertRection
 * checks the reaction value of expert-mode wins, and RollonReaction checks the rollout value of
 * rollon-mode wins. Both listen only to race end and reject, in order, losses, non-drag races and
 * other modes. Each adds one when the measured value is at or below threshold, and the threshold
 * is also formatted into the step's display name.
 */
using DB.Race;
using DB.Race.Drag;
using LanteTra;
using UnityEngine;
using DB.Events;

namespace DB.Progress.Quests.Steps.Race
{
    public class ExpertRection : Incremental
    {
        public readonly float threshold;
		
        public ExpertRection(Quest quest, float threshold, int needCount, int skipPrice)
            : base(quest, needCount, skipPrice)
        {
            className = "DragReaction";
            this.threshold = threshold;
            name = Localization.GetFormatetString("quest.step.name.maxExpertReaction",this.threshold);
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
            if (!evnt.state.winner)
            {
                return;
            }

            if (race == null)
            {
                return;
            }

            // Expert mode only; rollon wins are counted by RollonReaction instead.
            if (race.mode != DragRaceMode.expert)
            {
                return;
            }

            Debug.Log("ReactionTime " + evnt.state.reaction);
            
            // Lower is better: with a threshold of 0.2, a reaction of 0.18 counts and 0.25 does
            // not. An equal value counts.
            if (evnt.state.reaction <= threshold)   
            {
                IncrementCount(1);
            }
        }
    }

    public class RollonReaction : Incremental
    {
        public readonly float threshold;
		
        public RollonReaction(Quest quest, float threshold, int needCount, int skipPrice)
            : base(quest, needCount, skipPrice)
        {
            className = "RollonReaction";
            this.threshold = threshold;
            name = Localization.GetFormatetString("quest.step.name.maxRollout",this.threshold);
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
            if (!evnt.state.winner)
            {
                return;
            }
            if (race == null)
            {
                return;
            }

            // Rollon mode only; expert wins are counted by ExpertRection.
            if (race.mode != DragRaceMode.rollon)
            {
                return;
            }

            Debug.Log("Rololon " + evnt.state.rollout);

            // The same inclusive bound as for reaction applies, so a rollout equal to threshold
            // still counts.
            if (evnt.state.rollout <= threshold)
            {
                IncrementCount(1);
            }
        }
    }
}
