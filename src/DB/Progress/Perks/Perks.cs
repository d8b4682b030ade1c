/*
 * Defines the concrete perks that change a race member's physics or rewards, plus two modificators
 * that the perks attach to the car. Each perk passes its id, tier and icon name to the Perk base.
 * Perk.ApplayRacePerks calls BindToPlayer on every learned perk for a race member. Binding does
 * one of three things: it adjusts physics at once (the gearbox zone or the nitro multiplier), it
 * subscribes a handler that edits a ref struct on a member event, or it adds a modificator that
 * compares the rear-left suspension contact points of race members 0 and 1. The fuel perks bind
 * nothing; PlayerState reacts to their learning instead.
 */
using DB.Cars;
using DB.Events;
using DB.Physic.Car;
using DB.Physic.Car.Modificators;
using DB.Race;

namespace DB.Progress.Perks {
    public class ShiftingBonus_T1 : Perk { 
        public ShiftingBonus_T1()
            : base(PerkID.gearSwitch_bonus_T1, PerkTier.tier_1, "shifting_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            // The three shifting tiers pass the same first and third arguments to
            // AddOptimalZoneParams and differ only in the second: 0.02, 0.03 and 0.05 for T1, T2
            // and T3.
            player.physic.gearBox.AddOptimalZoneParams(0, 0.02f, 0.1f);
        }
    }

    public class ShiftingBonus_T2 : Perk { 
        public ShiftingBonus_T2()
            : base(PerkID.gearSwitch_bonus_T2, PerkTier.tier_2, "shifting_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.physic.gearBox.AddOptimalZoneParams(0, 0.03f, 0.1f);
        }
    }

    public class ShiftingBonus_T3 : Perk { 
        public ShiftingBonus_T3()
            : base(PerkID.gearSwitch_bonus_T3, PerkTier.tier_3, "shifting_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.physic.gearBox.AddOptimalZoneParams(0, 0.05f, 0.1f);
        }
    }

    public class HeatMaster : Perk {
        public HeatMaster()
            : base(PerkID.heatMaster_T1, PerkTier.tier_1, "heat_master_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            // HeatingPreparing runs each time this member raises onHeatingPreparing.
            player.onHeatingPreparing += HeatingPreparing;
        }

        /// <summary>
        /// The struct comes by ref, so the edits reach the caller: a baseWidth of 10 becomes 12,
        /// and an efficiency of 1.0 becomes 1.1.
        /// </summary>
        void HeatingPreparing(ref HeatingParams param) {
            param.baseWidth += 2;
            param.efficiency *= 1.1f;
        }
    }

    public class BattleArdor_T1 : Perk {
        public BattleArdor_T1()
            : base(PerkID.battle_ardor_T1, PerkTier.tier_1, "battle_ardor_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            // The modificator is only added when a second race member exists, since its
            // ApplayToCar reads race.members[1].
            if (race.members[1] != null) {
                player.car.physic.AddModificator(new BattleArdorModificator(1.02f));
            }
        }
    }

    public class BattleArdorModificator : Modificator {
        /// <summary>
        /// Multiplier on engine torque, not an addend: 1.02 raises torque by 2 percent while the
        /// condition holds.
        /// </summary>
        protected float powerBonus;
        Suspension playerWheel;
        Suspension opponentWheel;

        public BattleArdorModificator(float powerBonus) {
            this.powerBonus = powerBonus;
        }

        public override void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            base.ApplayToCar(targetCar, race);

            // The rear-left suspensions of members 0 and 1 are cached once here; EngineProcessing
            // then reads their current lastContactPoint on every engine step.
            playerWheel = race.members[0].physic.suspensionPhysic[SuspensionMarker.rearLeft];
            opponentWheel = race.members[1].physic.suspensionPhysic[SuspensionMarker.rearLeft];

            targetCar.engine.onProcessing += EngineProcessing;
        }

        void EngineProcessing(EngineDataStream engine) {
            // Example: with member 0's rear-left contact z at 40 and member 1's at 55, a
            // fullTorque of 400 becomes 408 for this step; equal z values leave it unchanged.
            if (playerWheel.lastContactPoint.z < opponentWheel.lastContactPoint.z) {
                engine.fullTorque *= powerBonus;
            }
        }
    }

    public class FunnyMan_T1 : Perk {
        public FunnyMan_T1()
            : base(PerkID.fannyMan_T1, PerkTier.tier_1, "fanny_man_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            // Sets a nitro power multiplier of 1.15 on the engine directly, not through a
            // modificator or an event.
            player.physic.engine.SetNitroPowerMultipler(1.15f);
        }
    }

    public class Adrenalin_T1 : Perk {
        public Adrenalin_T1()
            : base(PerkID.adrenalin_T1, PerkTier.tier_1, "adrenaline_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            // Same guard as BattleArdor_T1, because NitroRestore reads race.members[1] when
            // applied.
            if (race.members[1] != null) {
                player.car.physic.AddModificator(new NitroRestore(0.075f));
            }
        }
    }

    public class NitroRestore : Modificator {
        protected float restore;
        Suspension playerWheel;
        Suspension opponentWheel;

        public NitroRestore(float restorePerSecond) {
            // Amount restored per second while the condition holds; Update scales it by the frame
            // time.
            restore = restorePerSecond;
        }

        public override void ApplayToCar(CarPhysic targetCar, Race.Race race) {
            base.ApplayToCar(targetCar, race);

            playerWheel = race.members[0].physic.suspensionPhysic[SuspensionMarker.rearLeft];
            opponentWheel = race.members[1].physic.suspensionPhysic[SuspensionMarker.rearLeft];
        }

        public override void Update(float dTime) {
            base.Update(dTime);

            if (playerWheel.lastContactPoint.z < opponentWheel.lastContactPoint.z) {
                // Example: at 0.075 per second and a dTime of 0.02, each qualifying frame restores
                // 0.0015, so a full second of qualifying frames restores 0.075.
                targetCar.engine.RestoreNitro(dTime * restore);
            }
        }
    }

    public class ExpaBonus_T1 : Perk {
        public ExpaBonus_T1()
            : base(PerkID.expa_bonus_T1, PerkTier.tier_1, "expa_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            // RewardProcessing edits the member's reward through a ref parameter, so the scaled
            // value is what the caller keeps.
            player.onRewardProcessing += RewardProcessing;
        }

        void RewardProcessing(ref RewardItem reward) {
            // Adding 0.5 before the int cast rounds a non-negative result to the nearest whole
            // number: 10 expa gives 12.5 + 0.5 = 13.
            reward.expa = (int)(reward.expa * 1.25f + 0.5f);
        }
    }

    public class ExpaBonus_T2 : Perk {
        public ExpaBonus_T2()
            : base(PerkID.expa_bonus_T2, PerkTier.tier_2, "expa_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.onRewardProcessing += RewardProcessing;
        }

        void RewardProcessing(ref RewardItem reward) {
            // When several expa tiers are learned, each one is bound, and each handler scales the
            // value the previous handler left, in the order ApplayRacePerks binds them. For
            // example, T1 then T2 turns 10 into 13, and then 13 * 1.45 + 0.5 = 19.35 is cast to
            // 19.
            reward.expa = (int)(reward.expa * 1.45f + 0.5f);
        }
    }

    public class ExpaBonus_T3 : Perk {
        public ExpaBonus_T3()
            : base(PerkID.expa_bonus_T3, PerkTier.tier_3, "expa_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.onRewardProcessing += RewardProcessing;
        }

        void RewardProcessing(ref RewardItem reward) {
            reward.expa = (int)(reward.expa * 1.65f + 0.5f);
        }
    }

    /// <summary>
    /// The fuel capacity tiers override nothing. Their effect comes from PlayerState.PerksLerned
    /// and UpdateMaxFuel, which add 1, 2 and 3 to the base maximum fuel of 8.
    /// </summary>
    public class Fuel_Capacity_T1 : Perk {
        public Fuel_Capacity_T1()
            : base(PerkID.fuel_capacity_T1, PerkTier.tier_1, "fuel_capacity_t1") {
        }
    }

    public class Fuel_Capacity_T2 : Perk {
        public Fuel_Capacity_T2()
            : base(PerkID.fuel_capacity_T2, PerkTier.tier_2, "fuel_capacity_t1") {
        }
    }

    public class Fuel_Capacity_T3 : Perk {
        public Fuel_Capacity_T3()
            : base(PerkID.fuel_capacity_T3, PerkTier.tier_3, "fuel_capacity_t1") {
        }
    }

    /// <summary>
    /// The fuel restore tiers also bind nothing; PlayerState.UpdateFuelRestoreTimeout subtracts 30,
    /// 50 and 70 from the restore interval for the learned ones.
    /// </summary>
    public class Fuel_Restore_T1 : Perk {
        public Fuel_Restore_T1()
            : base(PerkID.fuel_restore_T1, PerkTier.tier_1, "fuel_restore_t1") {
        }
    }

    public class Fuel_Restore_T2 : Perk {
        public Fuel_Restore_T2()
            : base(PerkID.fuel_restore_T2, PerkTier.tier_2, "fuel_restore_t1") {
        }
    }

    public class Fuel_Restore_T3 : Perk {
        public Fuel_Restore_T3()
            : base(PerkID.fuel_restore_T3, PerkTier.tier_3, "fuel_restore_t1") {
        }
    }

    public class MoneyBonus_T1 : Perk {
        public MoneyBonus_T1()
            : base(PerkID.money_bonus_T1, PerkTier.tier_1, "money_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.onRewardProcessing += RewardProcessing;
        }

        void RewardProcessing(ref RewardItem reward) {
            // Same round-to-nearest step as the expa perks: 200 money gives 250 + 0.5, which is
            // cast to 250.
            reward.money = (int)(reward.money * 1.25f + 0.5f);
        }
    }

    public class MoneyBonus_T2 : Perk {
        public MoneyBonus_T2()
            : base(PerkID.money_bonus_T2, PerkTier.tier_2, "money_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.onRewardProcessing += RewardProcessing;
        }

        void RewardProcessing(ref RewardItem reward) {
            reward.money = (int)(reward.money * 1.45f + 0.5f);
        }
    }

    public class MoneyBonus_T3 : Perk {
        public MoneyBonus_T3()
            : base(PerkID.money_bonus_T3, PerkTier.tier_3, "money_bonus_t1") {
        }

        public override void BindToPlayer(Race.Race race, RaceMember player) {
            base.BindToPlayer(race, player);

            player.onRewardProcessing += RewardProcessing;
        }

        void RewardProcessing(ref RewardItem reward) {
            reward.money = (int)(reward.money * 1.65f + 0.5f);
        }
    }
}
