/*
 * Defines an important single-step quest whose step is a WinExpert with the any-length filter,
 * rewarding spring, fuel and money. Right after creation it rerolls the random activity of region
 * 0. While it is initialized, it forces every other Region_A random activity it sees onto the
 * expert_402 race definition. The handler is attached in Init and detached in Remove.
 */
using DB.Activty;
using DB.Cards;
using DB.GUI.Race;
using DB.GUI.Race.RaceEnded;
using DB.Progress.Quests.Steps;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using System.Collections.Generic;

namespace DB.Progress.Quests.Region_1
{
    public class ExpertWin_1 : VisibleQuest
    {
        public ExpertWin_1() : base(QuestID.region_1_WinExpert_1, QuestType.important)
        {
            SetName("quest.name.region_1.ExpertWin_1");

            var expert = new WinExpert(this, QuestStep.RaceLengthFilter.any, 3, -1);

            SetSteps(new QuestStep[] { expert });
            SetReward(new ProgressReward[] { new Resources(ResourceID.spring), new Fuel(4), new Money(2500)});
        }

        public override string iconName
        {
            get
            {
                return "expert";
            }
        }

        public override void BeginExecution()
        {
            GoToCitymap();
        }

        public override void AfterCreate()
        {
            base.AfterCreate();
            Region.Get(0).RerollRandomActivity();
        }

        public override void Init()
        {
            base.Init();
            DB.Events.Manager.onRandomActivityInitialyzing += RandomActivityPrepare;
        }

        /// <summary>
        /// Counts Region_A random activities seen while subscribed. It lives only in memory and
        /// starts at zero for each quest instance.
        /// </summary>
        int raceCount;


        void RandomActivityPrepare(DB.Events.Region_RandomActivityInitialyzing evnt)
        {
            if ((evnt.region is DB.Activty.Region_A) == false)
                return;

            // Even counts get the expert race. With raceCount 0, 1 and 2, the first and third
            // activities become expert_402 and the second keeps its own definition.
            if (raceCount % 2 == 0)
            {
                evnt.activity.raceDefinition = RaceDefinition.expert_402;
            }
            
            raceCount++;
        }

        public override void Finish()
        {
            base.Finish();
        }

        protected override void Remove()
        {
            base.Remove();

            DB.Events.Manager.onRandomActivityInitialyzing -= RandomActivityPrepare;
        }
    }
}
