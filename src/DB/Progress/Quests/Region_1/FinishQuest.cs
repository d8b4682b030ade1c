/*
 * Defines an important three-step race quest built from TireHeating, ExpertRection and
 * BestShifting steps, in that array order, rewarding a springRetainer, cogs and money; starting it
 * sends the player to the city map.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using System;

namespace DB.Progress.Quests.Region_1
{
    public class FinishQuest : VisibleQuest
    {
        public FinishQuest()
            : base(QuestID.region_1_FinishQuest, QuestType.important)
        {
            SetName("quest.name.region_1.finish");
            SetSteps(new QuestStep[] 
            { 
                new TireHeating(this, 0.95f, 5)
                ,new ExpertRection(this, 0.18f, 3, -1)
                ,new BestShifting(this, 30)
            });
            SetReward(new ProgressReward[] { new Resources(ResourceID.springRetainer,1), new Resources(ResourceID.cogs,1),  new Money(6500) });
        }

        public override string iconName
        {
            get
            {
                return "race";
            }
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }
    }
}
