/*
 * Defines an important quest whose single step is the race step of the same name, rewarding money,
 * plastic and spring. The step is reached through the Steps.Race qualifier because this class
 * hides that name. Starting it sends the player to the city map. Handicap adds it on finish, and
 * its own Finish adds nothing, so that branch ends here.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_2
{
    public class NeckAndNeck : VisibleQuest
    {
        public NeckAndNeck()
            : base(QuestID.region_2_NeckAndNeck, QuestType.important)
        {
            SetName("quest.name.region_2.neckAndNeck");
            SetSteps(new QuestStep[] 
            { 
                new Steps.Race.NeckAndNeck(this, 0.065f, 5, 90) 
            });
            SetReward(new ProgressReward[] 
            { 
                new Money(4850),
                new Resources(ResourceID.plastic, 1),
                new Resources(ResourceID.spring, 1)
            });
        }
        
        public override string iconName
        {
            get { return "race"; }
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
