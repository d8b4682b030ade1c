/*
 * Defines an important economic quest with two steps: SpendBoosters, using the overload without a
 * race type filter unlike ExpertBoosters, and UsingFuel. It rewards money plus
 * car_nitro_capacity_T1 and economy_reward_processing_T2 boosters. Starting it sends the player to
 * the city map. Handicap adds it on finish, and its own Finish adds Supershifter.
 */
using DB.Boosters;
using DB.Progress.Quests.Steps.Economic;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;
using System;

namespace DB.Progress.Quests.Region_2
{
    public class Spender : VisibleQuest
    {
        public Spender()
            : base(QuestID.region_2_Spender, QuestType.important)
        {
            SetName("quest.name.region_2.spender");
            SetSteps(new QuestStep[] 
            { 
                new SpendBoosters(this, 12, 90), 
                new UsingFuel(this, 20, 40) 
            });
            SetReward(new ProgressReward[] 
            { 
                new Money(8000),
                new Rewards.Boosters(BoosterId.car_nitro_capacity_T1, 5),
                new Rewards.Boosters(BoosterId.economy_reward_processing_T2, 3)
            });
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
            Quest.AddQuest(QuestID.region_2_Supershifter);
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
