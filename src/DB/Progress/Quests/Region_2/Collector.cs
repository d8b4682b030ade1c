/*
 * Defines an important economic quest of three FarmResource steps, for metall, aluminium and
 * rubber in that order, each with its own numeric arguments, rewarding only money. Region 2
 * TireHeating adds it on finish. Starting it sends the player to the city map. Its other overrides
 * only call the base, so finishing it adds no follow-up quest.
 */
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_2
{
    public class Collector : VisibleQuest
    {
        public Collector()
            : base(QuestID.region_2_Collector, QuestType.important)
        {
            SetName("quest.name.region_2.collector");
            SetSteps(new QuestStep[] 
            { 
                new FarmResource(this, ResourceID.metall, 7, 40),
                new FarmResource(this, ResourceID.aluminium, 7, 50),
                new FarmResource(this, ResourceID.rubber, 2, 75)
            });
            SetReward(new ProgressReward[] { new Money(10000) });
        }
        
        public override string iconName
        {
            get { return "economic"; }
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
