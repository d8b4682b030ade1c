/*
 * Defines an important quest with one DragPerfectRace step under the name key
 * quest.name.region_2.master, rewarding money and gold, and starting it sends the player to the
 * city map. HalfmileExpert adds it on finish. Its own Finish adds no further quest, ending that
 * branch.
 */
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Rewards;
using System;

namespace DB.Progress.Quests.Region_2
{
    public class PerfectRace : VisibleQuest
    {
        public PerfectRace()
            : base(QuestID.region_2_PerfectRace, QuestType.important)
        {
            SetName("quest.name.region_2.master");
            SetSteps(new QuestStep[] 
            { 
                new DragPerfectRace(this, 5, 120)
            });
            SetReward(new ProgressReward[] 
            { 
                new Money(9500),
                new Gold(10)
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
