/*
 * Special-tier booster that multiplies the race member's final reward multiplier by five when
 * final reward processing runs, then shows an activation notice.
 */
using DB.Boosters;
using DB.Race;
using UnityEngine;
using DB.GUI;

namespace DB.Boosters
{
    public class Economy_Reward_Processing_T2 : Booster
    {
        public Economy_Reward_Processing_T2()
            : base(BoosterId.economy_reward_processing_T2, BoosterTarget.character, DB.Cards.CardsTier.special)
        {

        }

        public override void BindToPlayer(RaceMember player)
        {
            base.BindToPlayer(player);
            player.onFinalRewardProcessing += RewardProicessing;
        }

        void RewardProicessing(ref float multiplier)
        {
            // The value is passed by ref, so a multiplier already raised to 1.5 becomes 7.5.
            multiplier *= 5;
            new DB.GUI.BoosterActivation(this, false);
        }
    }
}
