/*
 * Defines Tolerance, bound to the region_2_Patience quest id and name key. It has three steps in
 * order: an economic OpenChest, a WinRandom and a race TireHeating. It rewards airDampher and
 * aluminium. Starting it opens the garage chests toolkit while the first step is incomplete, and
 * the city map afterwards.
 */
using DB.Progress.Quests.Steps.Economic;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Rewards;
using DB.Environments;

namespace DB.Progress.Quests.Region_2
{
    public class Tolerance : VisibleQuest
    {
        public Tolerance()
            : base(QuestID.region_2_Patience, QuestType.important)
        {
            SetName("quest.name.region_2.patience");
            SetSteps(new QuestStep[] 
            {
                new Steps.Economic.OpenChest(this, 10, 150), 
                new WinRandom(this, 100, 60),
                new Steps.Race.TireHeating(this, 1.0f, 20, 70)
            });
            SetReward(new ProgressReward[] 
            { 
                new Resources(ResourceID.airDampher, 1),
                new Resources(ResourceID.aluminium, 2)
            });
        }
        
        public override string iconName
        {
            get { return "race"; }
        }

        public override void BeginExecution()
        {
            var garageEnv = OwnerGarage.current;

            // Only the chest step picks the destination. For example, with steps[0] complete but
            // the WinRandom step still open, the player goes to the city map to race.
            if (!steps[0].complited)
                ReturnToGarage(() => garageEnv.garageGUI.PushToolkit(new GUI.Garage.Storage.Chests.ChestsTB(garageEnv)));
            else 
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
