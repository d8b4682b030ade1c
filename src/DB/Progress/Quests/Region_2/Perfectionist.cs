/*
 * Defines an important two-step quest, a DragBestStarting step followed by a BestShifting step,
 * rewarding money, a chip and bolts, and starting it sends the player to the city map. Finishing
 * it adds Handicap, which in turn adds Spender and NeckAndNeck. The other overrides only call the
 * base.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_2
{
    public class Perfectionist : VisibleQuest
    {
        public Perfectionist()
            : base(QuestID.region_2_Perfectionist, QuestType.important)
        {
            SetName("quest.name.region_2.perfectionist");
            SetSteps(new QuestStep[] 
            { 
                new DragBestStarting(this, 5, false, 80),
                new BestShifting(this, 20)
            });
            SetReward(new ProgressReward[] 
            { 
                new Money(6800),
                new Resources(ResourceID.chip, 1),
                new Resources(ResourceID.bolt, 2)
            });
        }
        
        public override string iconName
        {
            get { return "shifting"; }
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
            Quest.AddQuest(QuestID.region_2_Handicap);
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
