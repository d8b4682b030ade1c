/*
 * Defines an important economic quest with one chest-opening step, rewarding money, metall,
 * aluminium and plastic. Unlike most quests, starting it returns to the garage and pushes the
 * chests toolkit, but only while that step is incomplete. Once the step is complete, starting it
 * does nothing. Region 2 TireHeating adds it on finish.
 */
using DB.Progress.Quests.Steps.Economic;
using DB.Progress.Rewards;
using DB.Environments;

namespace DB.Progress.Quests.Region_2
{
    public class OpenChest : VisibleQuest
    {
        public OpenChest()
            : base(QuestID.region_2_OpenChest, QuestType.important)
        {
            SetName("quest.name.region_2.openChest");
            SetSteps(new QuestStep[] 
            { 
                new Steps.Economic.OpenChest(this, 4, 120) 
            });
            SetReward(new ProgressReward[] 
            { 
                new Money(5200),
                new Resources(ResourceID.metall, 3),
                new Resources(ResourceID.aluminium, 2),
                new Resources(ResourceID.plastic, 1)
            });
        }
        
        public override string iconName
        {
            get { return "economic"; }
        }

        public override void BeginExecution()
        {
            // Read before ReturnToGarage, so the callback pushes the toolkit onto the garage that
            // was current when execution began.
            var garageEnv = OwnerGarage.current;

            if (!steps[0].complited)
                ReturnToGarage(() => garageEnv.garageGUI.PushToolkit(new GUI.Garage.Storage.Chests.ChestsTB(garageEnv)));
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
