/*
 * Defines an important quest with one ExpertRection step, rewarding a tube and two economy_card_T2
 * boosters, shown under the time icon. Starting it sends the player to the city map. Finishing it
 * adds HalfmileExpert, which later adds both ExpertBoosters and PerfectRace.
 */
using DB.Boosters;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_2
{
    public class Reaction : VisibleQuest
    {
        public Reaction()
            : base(QuestID.region_2_Reaction, QuestType.important)
        {
            SetName("quest.name.region_2.reaction");
            SetSteps(new QuestStep[] 
            { 
                new ExpertRection(this, 0.16f, 5, 120)
            });
            SetReward(new ProgressReward[] 
            { 
                new Resources(ResourceID.tube, 1), 
                new Rewards.Boosters(BoosterId.economy_card_T2, 2)
            });
        }
        
        public override string iconName
        {
            get { return "time"; }
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void Complite()
        {
            base.Complite();
        }

        public override void Finish()
        {
            base.Finish();
            Quest.AddQuest(QuestID.region_2_HalfmileExpert);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }
}
