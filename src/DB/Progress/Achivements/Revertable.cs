/*
 * Achievement whose count can also fall or be reset before the target is hit. Reaching the target
 * sets maximunValue to targetCount. After that, increments that stay below the target no longer
 * report progress.
 */
using System;

namespace DB.Progress.Achivements
{
    /// <summary>
    /// Достижение, которое можно потерять, если что-то пошло не так
    /// </summary>
    public abstract class Revertable : Achivement
    {
        public readonly int targetCount;

        public Revertable(AchivementId id, int targetCount) : base(id)
        {
            this.targetCount = targetCount;
        }

        public int currentCount { get; private set; }

        public int maximunValue { get; private set; }

        protected void IncrementCount(int count)
        {
            currentCount += count;
            if (currentCount >= targetCount)
            {
                currentCount = targetCount;
                maximunValue = targetCount;
                Reach();
            }
            else if(targetCount > maximunValue)
            {
                // Progress goes out only before the target is first reached. Decrements and resets
                // change the count without telling the platform.
                SetProgress(currentCount / (float)targetCount);
            }
        }

        protected void DecrementCount(int count) 
        {
            currentCount -= count;
            // Floors at zero: a count of 3 minus 5 leaves 0.
            if (currentCount < 0) 
            {
                currentCount = 0;
            }
        }

        protected void ResetProgress()
        {
            currentCount = 0;
        }


    }
}
