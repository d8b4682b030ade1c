/*
 * Normal-tier sponsor booster for a character; binding it only runs the base Booster binding and
 * subscribes to no race-member event of its own.
 */
using DB.Boosters;
using DB.Race;
using UnityEngine;

namespace DB.Boosters
{
    public class Economy_Sponsor : Booster
    {
        public Economy_Sponsor() : base(
            BoosterId.economy_sponsor, BoosterTarget.character, Cards.CardsTier.normal)
        {

        }

        public override void BindToPlayer(RaceMember player)
        {
            base.BindToPlayer(player);

        }
        
    }
}
