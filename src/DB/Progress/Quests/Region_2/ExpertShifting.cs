/*
 * Defines an additional quest with one BestShifting step filtered to drag_expert races, with its
 * boolean flag false. It rewards a solenoid, money and lubricate, and starting it sends the player
 * to the city map. WinAtRow adds it on finish. Its own Finish adds the region 2 tire heating
 * quest, which places it between those two in the chain.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using System;

namespace DB.Progress.Quests.Region_2
{
    public class ExpertShifting : VisibleQuest
    {
        public ExpertShifting()
            : base(QuestID.region_2_ExpertShifting, QuestType.additional)
        {
            SetName("quest.name.region_2.expertShifting");
            SetSteps(new QuestStep[] { new BestShifting(this, 25, QuestStep.RaceTypeFilter.drag_expert, false, 120) });
            SetReward(new ProgressReward[] { new Resources(ResourceID.solenoid, 1), new Money(4500), new Resources(ResourceID.lubricate, 1)});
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
            Quest.AddQuest(QuestID.region_2_TireHeating);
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
