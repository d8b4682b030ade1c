/*
 * Defines an important quest with one race TireHeating step, rewarding westgate, metall and
 * aluminium, and starting it sends the player to the city map. ExpertShifting adds it on finish.
 * Its own Finish adds both Collector and OpenChest, opening two economic quests at once.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_2
{
    public class TireHeating : VisibleQuest
    {
        public TireHeating()
            : base(QuestID.region_2_TireHeating, QuestType.important)
        {
            SetName("quest.name.region_2.tireHeating");

            // The Steps.Race qualifier is needed because this quest class has the same name as the
            // step.
            var tireHeatingStep = new Steps.Race.TireHeating(this, 0.85f, 12, 100);
            SetSteps(new QuestStep[] { tireHeatingStep });
            SetReward(new ProgressReward[] 
            {
                new Resources(ResourceID.westgate, 1), 
                new Resources(ResourceID.metall, 2), 
                new Resources(ResourceID.aluminium, 1)
            });
        }
        
        public override string iconName
        {
            get { return "heating"; }
        }

        public override void Finish()
        {
            base.Finish();
            Quest.AddQuest(QuestID.region_2_Collector);
            Quest.AddQuest(QuestID.region_2_OpenChest);
        }

        public override void Init()
        {
            base.Init();
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        protected override void Remove()
        {
            base.Remove();
        }
    }
}
