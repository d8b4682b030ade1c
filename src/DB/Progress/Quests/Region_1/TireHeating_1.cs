/*
 * Defines an important single-step TireHeating quest, rewarding a shaft, a bearing and money, and
 * starting it sends the player to the city map. RandomWin_1 adds it on finish. Its own Finish adds
 * the region 1 best-switching quest, carrying that chain forward. Init and Remove only call the
 * base.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Economic;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_1
{
    public class TireHeating_1 : VisibleQuest
    {
        public TireHeating_1()
            : base(QuestID.region_1_TireHeating_1, QuestType.important)
        {
            SetName("quest.name.region_1.tireHeating_1");

            var tireHeatingStep = new TireHeating(this, 0.75f, 2);
            SetSteps(new QuestStep[] { tireHeatingStep });
            SetReward(new ProgressReward[] {new Resources(ResourceID.shaft, 1), new Resources(ResourceID.bearing, 1), new Money(2000)});
        }

        public override string iconName
        {
            get { return "heating"; }
        }

        public override void Finish()
        {
            base.Finish();
            Quest.AddQuest(QuestID.region_1_BestSwitching_1);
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
