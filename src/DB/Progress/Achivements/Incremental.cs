/*
 * Achievement reached by adding to a count until a fixed target. Each step below the target
 * reports a percentage, and reaching it unlocks. The count is saved and restored next to the base
 * fields.
 */
using System;
using System.Collections.Generic;
using DB.Progress.Achivements;
using System.Text;
using LanteTra.Common;

namespace DB.Progress.Achivements
{
    public abstract class Incremental : Achivement
    {
        public readonly int targetCount;

        public Incremental(AchivementId id, int targetCount) : base(id)
        {
            this.targetCount = targetCount;
        }

        public int currentCount { get; private set; }

        protected void IncrementCount(int count)
        {
            // Clamped at the target: with target 10, a count of 8 plus 5 stores 10 and unlocks,
            // while 8 plus 1 reports 0.9, sent as 90.
            currentCount += count;
            if (currentCount >= targetCount)
            {
                currentCount = targetCount;
                Reach();
            }
            else
            {
                SetProgress(currentCount / (float)targetCount);
            }
        }


        protected override void ParceJSON(Dictionary<string, object> root)
        {
            base.ParceJSON(root);
            currentCount = root.GetInt("count", 0);
        }

        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            stream.Append(",\"count\":").Append(currentCount);
        }
    }
}
