/*
 * Special-tier booster that, when the bound race member's random card screen raises its pre-open
 * event, reveals all cards at once and shows an activation notice. Availability depends only on
 * whether the activity deals random cards.
 */
using DB.Boosters;
using UnityEngine;
using DB.GUI;
using DB.GUI.Race.RaceEnded;
using LanteTra;
using DB.Activty;
using DB.Cars;

namespace DB.Boosters
{
    public class Economy_Card_Open_T2 : Booster
    {
        public Economy_Card_Open_T2() : base(BoosterId.economy_card_T2, BoosterTarget.character, Cards.CardsTier.special)
        {

        }
        
        public override void BindToPlayer(Race.RaceMember player)
        {
            base.BindToPlayer(player);
            player.onRandomCardPreopen += RendomCardsPreopen;
        }

        void RendomCardsPreopen(RandomCardScreen cardsScreen)
        {
            cardsScreen.PreopenAllCard();
            new DB.GUI.BoosterActivation(this, false);
        }

        public override BoosterAvailable IsAvailable(Car car, Activity activity)
        {
            // The car is not looked at; only the activity's random-card flag decides.
            if (activity.cardsAreRandom) return new BoosterAvailable(true, null);
            return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.randomCards"));
        }
    }
}
