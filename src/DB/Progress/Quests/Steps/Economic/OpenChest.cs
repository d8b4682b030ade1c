/*
 * A counting quest step that adds one for each chest-opened event whose source is storage, while
 * its handler is bound between BindEvents and UnbindEvents. Chests opened from any other source do
 * not count toward needCount.
 */
namespace DB.Progress.Quests.Steps.Economic
{
    public class OpenChest : Incremental
    {
        public OpenChest(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "OpenChest";
            name = LanteTra.Localization.GetFormatetString("quest.step.name.openChest", needCount);
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onChest_Opened += ChestOpened;
        }

        private void ChestOpened(DB.Events.Chests_Opened evnt)
        {
            if(evnt.source == Chest.OpenChestSource.storage)
            {
                IncrementCount(1);
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onChest_Opened -= ChestOpened;
        }
    }
}
