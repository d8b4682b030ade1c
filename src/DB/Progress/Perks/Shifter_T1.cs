/*
 * Three perk tiers that differ only in the gearbox skill level they set when bound to a player in
 * a race: 0.25, 0.35 and 0.45. Each runs the base Perk binding first and then adjusts that
 * player's gearbox.
 */
using System;

using LanteTra;
using LanteTra.Common;

using DB.Race;

namespace DB.Progress.Perks {
    public class Shifter_T1 : Perk {
        public Shifter_T1() : base(PerkID.shifter_T1, PerkTier.tier_1, "shifter_t1") { }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.physic.gearBox.SetSkillsLevel(0.25f);
        }
    }
    public class Shifter_T2 : Perk {
        public Shifter_T2() : base(PerkID.shifter_T2, PerkTier.tier_2, "shifter_t1") { }
        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.physic.gearBox.SetSkillsLevel(0.35f);
        }
    }
    public class Shifter_T3 : Perk {
        public Shifter_T3() : base(PerkID.shifter_T3, PerkTier.tier_3, "shifter_t1") { }
        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.physic.gearBox.SetSkillsLevel(0.45f);
        }
    }
}
