/*
 * A quest step that follows the player's level from a recorded start level up to targetLevel.
 * AfterCreate records the start level, PlayerStateChanged updates the current level and the
 * progress fraction on each level change while bound, and ToJSON and ParceJSON keep both levels
 * under the keys sl and pl. The base is given -1 in place of a skip price.
 */
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Progress.Quests.Steps.Character
{
    public class ReachLevel : QuestStep
    {
        public readonly int targetLevel;


        public int startLevel { get; private set; }

        public int processLevel { get; private set; }

        public ReachLevel(Quest quest, int targetLevel): base(quest, -1)
        {
            this.targetLevel = targetLevel;
            className = "ReachLevel";
            name = LanteTra.Localization.GetFormatetString("quest.step.name.reachLevel", this.targetLevel);
        }

        public override string prorgessString
        {
            get { return GetProgressString_Current(processLevel); }
        }

        public override void BindEvents()
        {
            base.BindEvents();

            PlayerState.onStateChange += PlayerStateChanged;
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            PlayerState.onStateChange -= PlayerStateChanged;
        }

        private void PlayerStateChanged(PlayerState.State state)
        {
            // Only level changes matter; other kinds of player state change are ignored.
            if(state == PlayerState.State.level)
            {
                processLevel = PlayerState.level;

                if (processLevel >= targetLevel)
                {
                    // The stored level is capped at targetLevel, so a jump past it still shows as
                    // exactly the target.
                    processLevel = targetLevel;
                    Complited(false);
                }
                else
                {
                    // Progress is the share of the climb already done: start 3, target 8 and
                    // current 5 give 2 / 5 = 0.4.
                    progress = (float)(processLevel - startLevel) / (float)(targetLevel - startLevel);
                }
            }
        }

        public override void AfterCreate()
        {
            base.AfterCreate();

            startLevel = PlayerState.level;
            processLevel = startLevel;

            if(startLevel >= targetLevel)
            {
                // Keeping startLevel below targetLevel keeps the divisor in the progress formula
                // at least 1; a player already at level 10 with target 8 gets a start of 7.
                startLevel = targetLevel - 1;
            }

            if (processLevel >= targetLevel)
            {
                processLevel = targetLevel;
                Complited(true);
            }
        }

        public override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);

            stream.Append("\"sl\":").Append(startLevel);
            stream.Append(",\"pl\":").Append(processLevel);
        }

        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);

            // Missing keys load as level 1.
            startLevel = json.GetInt("sl", 1);
            processLevel = json.GetInt("pl", 1);

            if (processLevel >= targetLevel)
            {
                Complited(true);
            }
            else
            {
                if (startLevel >= targetLevel)
                {
                    startLevel = targetLevel - 1;
                }

                progress = (float)(processLevel - startLevel) / (float)(targetLevel - startLevel);
            }
        }
    }
}
