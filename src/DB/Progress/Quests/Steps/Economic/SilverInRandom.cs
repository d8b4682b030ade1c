/*
 * A counting quest step that totals silver earned in races whose activity is Activity_Random, from
 * two sources: the race reward's silver and the amount on silver bonus cards opened from a race.
 * Both handlers are added in BindEvents and removed in UnbindEvents, and both stop counting once
 * the step is finished.
 */
using LanteTra;

namespace DB.Progress.Quests.Steps.Economic
{
    public class SilverInRandom : Incremental
    {
        public SilverInRandom(Quest quest, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            className = "SilverInRandom";
            name = Localization.GetString("quest.step.name.farmSilverRandom");
        }

        public override void BindEvents()
        {
            base.BindEvents();

            DB.Events.Manager.onRaceRewardApplayed += RaceRewardApplayed;
            DB.Events.Manager.onResource_CardOpened += CardOpened;
        }

        private void CardOpened(DB.Events.BonusCard_Opened evnt)
        {
            if (complited) return;

            if (evnt.source == DB.Cards.CardSource.race)
            {
                Cards.SilverCard card = evnt.card as Cards.SilverCard;

                // A card counts only if it is a SilverCard and the race currently running has a
                // random activity, since the card event itself carries no race.
                if (card != null && DB.Race.Race.currentRace != null && DB.Race.Race.currentRace.activity is DB.Activty.Activity_Random)
                {
                    IncrementCount(card.amount);
                }
            }
        }

        private void RaceRewardApplayed(DB.Events.Race_RewardApplay evnt)
        {
            if (complited) return;

            if (evnt.race.activity is DB.Activty.Activity_Random)
            {
                IncrementCount(evnt.silver);
            }
            else
            {
                UnityEngine.Debug.Log("NOT RANDOM!!!!");
            }
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();

            DB.Events.Manager.onRaceRewardApplayed -= RaceRewardApplayed;
            DB.Events.Manager.onResource_CardOpened -= CardOpened;
        }
    }
}
