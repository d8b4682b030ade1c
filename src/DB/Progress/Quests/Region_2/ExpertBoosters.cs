/*
 * Defines a quest of type additional, not important, with one SpendBoosters step filtered to
 * drag_expert races. It rewards metall and one car_sport_fuel_T2 booster. Starting it sends the
 * player to the city map. HalfmileExpert adds it on finish. Its lifecycle overrides only call the
 * base, so finishing it adds nothing further.
 */
using System;
using DB.Boosters;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;
using DB.Progress.Quests.Steps.Race;

namespace DB.Progress.Quests.Region_2
{
    public class ExpertBoosters : VisibleQuest
    {
        public ExpertBoosters() : base(QuestID.region_2_ExpertBoosters, QuestType.additional)
        {
            SetName("quest.name.region_2.dope");
            SetSteps(new QuestStep[] 
            {
  				new SpendBoosters(this, 15, QuestStep.RaceTypeFilter.drag_expert, 150)
            });
            SetReward(new ProgressReward[] 
            {
                new Resources(ResourceID.metall, 2), 
                new Rewards.Boosters(BoosterId.car_sport_fuel_T2, 1)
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
