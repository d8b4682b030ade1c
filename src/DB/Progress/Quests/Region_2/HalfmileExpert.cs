/*
 * Defines an important quest with one WinExpert step filtered to half-length races, rewarding
 * money, lubricate and metall, and starting it sends the player to the city map. Reaction adds it
 * on finish. Finishing it adds two quests at once, ExpertBoosters and PerfectRace, so the chain
 * forks here.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using System;

namespace DB.Progress.Quests.Region_2
{
    public class HalfmileExpert : VisibleQuest
    {
        public HalfmileExpert()
            : base(QuestID.region_2_HalfmileExpert, QuestType.important)
        {
            SetName("quest.name.region_2.halfmileExpert");
            SetSteps(new QuestStep[] 
            { 
                new WinExpert(this, QuestStep.RaceLengthFilter.half, 6, 130)
            });
            SetReward(new ProgressReward[] 
            { 
                new Money(5000),
                new Resources(ResourceID.lubricate, 1),
                new Resources(ResourceID.metall, 2)
            });
        }
        
        public override string iconName
        {
            get { return "expert"; }
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Finish()
        {
            base.Finish();
            Quest.AddQuest(QuestID.region_2_ExpertBoosters);
            Quest.AddQuest(QuestID.region_2_PerfectRace);
        }
    }
}
