/*
 * A counting quest step whose count grows by the delta of each fuel-spend event while bound, so
 * spending 3 fuel and then 5 adds 8 toward needCount. BindEvents and UnbindEvents add and remove
 * the handler.
 */
namespace DB.Progress.Quests.Steps.Economic
{
    public class UsingFuel : Incremental
    {
        public UsingFuel(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "UsingFuel";
            name = LanteTra.Localization.GetFormatetString("quest.step.name.spendFuel", needCount);
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onFuelDecrement += FuelDecrement;
        }

        private void FuelDecrement(DB.Events.Resource_FuelSpend evnt)
        {
            IncrementCount(evnt.delta);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onFuelDecrement -= FuelDecrement;
        }
    }
}
