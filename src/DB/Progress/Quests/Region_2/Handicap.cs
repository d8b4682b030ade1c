/*
 * Defines an important quest with one WinWithoutNitro step for any race type, rewarding money,
 * aluminium and rubber, and starting it sends the player to the city map. Perfectionist adds it on
 * finish. Its own Finish adds both Spender and NeckAndNeck, forking the chain. The remaining
 * overrides only call the base.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;

namespace DB.Progress.Quests.Region_2
{
    public class Handicap : VisibleQuest
    {
        public Handicap()
            : base(QuestID.region_2_Handicap, QuestType.important)
        {
            SetName("quest.name.region_2.handicap");
            SetSteps(new QuestStep[] 
            { 
                new WinWithoutNitro(this, 5, QuestStep.RaceTypeFilter.any, 110)
            });
            SetReward(new ProgressReward[] 
            { 
                new Money(4500),
                new Resources(ResourceID.aluminium, 2),
                new Resources(ResourceID.rubber, 1)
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
            Quest.AddQuest(QuestID.region_2_Spender);
            Quest.AddQuest(QuestID.region_2_NeckAndNeck);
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
