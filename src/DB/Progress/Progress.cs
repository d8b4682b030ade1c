/*
 * Keeps the player's persistent progression: the perk tree with its point budget, and the player's
 * currencies, fuel, experience and level. Perk stores learned perks as bits of one ulong indexed
 * by PerkID, spends points through TryUpgrade, and unlocks tiers by the number of points already
 * spent. PlayerState subscribes to the perk-learned event to recompute maximum fuel and the fuel
 * restore interval. It also turns experience into levels through the expaMargin table, hands out
 * level-up rewards, and refills fuel over time in Update. Both classes load from JSON dictionaries
 * and write themselves back as JSON objects; ProgressReward is the base of the rewards and builds
 * their icon element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;

namespace DB.Progress {

    /// <summary>
    /// Snapshot sent with Character_PerkPointsChanged; the constructor takes current points first
    /// and used points second.
    /// </summary>
    public struct PerkPointsState {
        public int usedPoints;
        public int currentPoints;

        public PerkPointsState(int current, int used) {
            usedPoints = used;
            currentPoints = current;
        }
    }

    public class Perk {
        public readonly PerkID id;
        public readonly PerkTier tier;
        public readonly string icon;

        /// <summary>
        /// Bit i is set when the perk whose PerkID value is i has been learned; ApplayRacePerks,
        /// IsLearned and SetLearned all use this mapping.
        /// </summary>
        static ulong perkState;
        static int pointsUsed;
        static int pointsCurrent;
        /// <summary>
        /// pointsAdd and pointsBought are only round-tripped through Save and Load; nothing else
        /// here reads or changes them.
        /// </summary>
        static int pointsAdd;
        static int pointsBought;
        /// <summary>
        /// One bit per AdditionSkillpointsSource value, set once that source has paid out its
        /// points.
        /// </summary>
        static int additionPointsMask;

        /// <summary>
        /// perks is indexed by PerkID value; the tier lists hold the same instances grouped by
        /// tier, and Load rebuilds them all.
        /// </summary>
        static Perk[] perks;
        static List<Perk> tier_1;
        static List<Perk> tier_2;
        static List<Perk> tier_3;

        public bool learned {
            get {
                return IsLearned(id);
            }
        }

        public bool available {
            get {
                return TierAvailable(tier);
            }
        }

        public bool ready {
            get {
                return price <= pointsCurrent;
            }
        }

        public int price {
            get {
                return TierPointsCost(tier);
            }
        }

        public Perk(PerkID id, PerkTier tier, string icon) {
            this.id = id;
            this.tier = tier;
            this.icon = icon;
        }

        /// <summary>
        /// Checks run in order: already learned, tier not yet unlocked, then too few points; any
        /// failure returns false and changes nothing. On success the price moves from current to
        /// used points, so a tier 2 perk bought with 3 current and 4 used leaves 1 current and 6
        /// used. The bit is then set, both events fire and progress is saved.
        /// </summary>
        public bool TryUpgrade() {
            if (learned) {
                return false;
            }
            if (!available) {
                return false;
            }
            if (!ready) {
                return false;
            }
            var priceValue = price;
            pointsCurrent -= priceValue;
            pointsUsed += priceValue;
            // Setting the bit before raising the learned event means any handler of that event
            // that calls IsLearned already sees the new perk.
            SetLearned(id);
            Events.Manager.Character_PerkLerned(id);
            Events.Manager.Character_PerkPointsChanged(new PerkPointsState(pointsCurrent, pointsUsed));
            GameProgress.Save();
            return true;
        }

        /// <summary>
        /// The default does nothing; perks with no race effect, such as the fuel ones, keep it.
        /// </summary>
        public virtual void BindToPlayer(Race.Race race, Race.RaceMember player) {
        }

        /// <summary>
        /// Walks slots 0 to 29 of perks and binds each perk whose bit is set in perkState. Every
        /// call binds again, so handler-based perks subscribe once more to the same member.
        /// </summary>
        public static void ApplayRacePerks(Race.Race race, Race.RaceMember member) {
            for (int i = 0, imax = perks.Length; i < imax; ++i) {
                if ((perkState & (1Ul << i)) != 0) {
                    perks[i].BindToPlayer(race, member);
                }
            }
        }

        /// <summary>
        /// Writes a JSON object with the keys Load reads; perkState is written as an unsigned
        /// number and read back with GetInt64.
        /// </summary>
        public static void Save(StringBuilder stream) {
            stream.Append('{');
            stream.Append("\"state\":").Append(perkState);
            stream.Append(",\"pointUsed\":").Append(pointsUsed);
            stream.Append(",\"point\":").Append(pointsCurrent);
            stream.Append(",\"pointAdd\":").Append(pointsAdd);
            stream.Append(",\"pointBought\":").Append(pointsBought);
            stream.Append(",\"addMask\":").Append(additionPointsMask);
            stream.Append('}');
        }

        public static void Load(Dictionary<string, object> json) {
            perkState = json.GetInt64("state", 0);
            // Without a saved value, used points default to PlayerState.level - 1 as it stands
            // when this runs. PlayerState.Load has to come first for that default to reflect the
            // saved level.
            pointsUsed = json.GetInt("pointUsed", PlayerState.level - 1);
            pointsCurrent = json.GetInt("point", 0);
            pointsAdd = json.GetInt("pointAdd", 0);
            pointsBought = json.GetInt("pointBought", 0);
            additionPointsMask = json.GetInt("addMask", 0);
            // Rebuilt on every Load; RegisterPerk writes perks[(int)id], so each registered PerkID
            // value must be below 30.
            perks = new Perk[30];
            tier_1 = new List<Perk>(30);
            tier_2 = new List<Perk>(30);
            tier_3 = new List<Perk>(30);
            RegisterPerk(new Perks.Shifter_T1());
            RegisterPerk(new Perks.ShiftingBonus_T1());
            RegisterPerk(new Perks.HeatMaster());
            RegisterPerk(new Perks.FunnyMan_T1());
            RegisterPerk(new Perks.Adrenalin_T1());
            RegisterPerk(new Perks.BattleArdor_T1());
            RegisterPerk(new Perks.Fuel_Capacity_T1());
            RegisterPerk(new Perks.Fuel_Restore_T1());
            RegisterPerk(new Perks.ExpaBonus_T1());
            RegisterPerk(new Perks.MoneyBonus_T1());
            RegisterPerk(new Perks.Shifter_T2());
            RegisterPerk(new Perks.ShiftingBonus_T2());
            RegisterPerk(new Perks.Fuel_Capacity_T2());
            RegisterPerk(new Perks.Fuel_Restore_T2());
            RegisterPerk(new Perks.ExpaBonus_T2());
            RegisterPerk(new Perks.MoneyBonus_T2());
            RegisterPerk(new Perks.Shifter_T3());
            RegisterPerk(new Perks.ShiftingBonus_T3());
            RegisterPerk(new Perks.Fuel_Capacity_T3());
            RegisterPerk(new Perks.Fuel_Restore_T3());
            RegisterPerk(new Perks.ExpaBonus_T3());
            RegisterPerk(new Perks.MoneyBonus_T3());
        }

        /// <summary>
        /// When a save is migrated to version 1013, current points, learned state and used points
        /// are zeroed in the dictionary before Load reads it.
        /// </summary>
        public static void Migration(Dictionary<string, object> json, int toVersion) {
            switch (toVersion) {
                case 1013:
                    json["point"] = 0;
                    json["state"] = 0;
                    json["pointUsed"] = 0;
                    break;
            }
        }

        public static bool IsLearned(PerkID id) {
            int index = (int)id;
            return ((perkState & (1Ul << index)) != 0);
        }

        /// <summary>
        /// Only sets bits; nothing in Perk clears a learned perk.
        /// </summary>
        static void SetLearned(PerkID id) {
            int index = (int)id;
            perkState |= (1Ul << index);
        }

        /// <summary>
        /// Adds points and raises the change event but, unlike TryUpgrade, does not save.
        /// </summary>
        public static void AddSkillPoint(int count) {
            pointsCurrent += count;
            Events.Manager.Character_PerkPointsChanged(new PerkPointsState(pointsCurrent, pointsUsed));
        }

        /// <summary>
        /// Each source pays out once: source value 2 gives mask 4, and once that bit is set, later
        /// calls with the same source change nothing.
        /// </summary>
        public static void AddAdditionSkillPoint(int count, Rewards.AdditionSkillpointsSource source) {
            int mask = 1 << (int)source;
            if ((mask & additionPointsMask) == 0) {
                pointsCurrent += count;
                additionPointsMask |= mask;
                Events.Manager.Character_PerkPointsChanged(new PerkPointsState(pointsCurrent, pointsUsed));
            }
        }

        public static bool TierAvailable(PerkTier tier) {
            return GetNeedUsedPoints(tier) <= 0;
        }

        /// <summary>
        /// Returns how many more points must be spent before the tier opens; zero or less means it
        /// is open. Example: with 3 used points, tier 2 needs 1 and is closed, and at 4 it needs 0;
        /// tier 3 opens at 10 used.
        /// </summary>
        public static int GetNeedUsedPoints(PerkTier tier) {
            switch (tier) {
                case PerkTier.tier_1:
                    return 0;

                case PerkTier.tier_2:
                    return 4 - pointsUsed;

                case PerkTier.tier_3:
                    return 10 - pointsUsed;
            }
            return 0;
        }

        public static int GetAvailablePoints() {
            return pointsCurrent;
        }

        public static int GetUsedPoints() {
            return pointsUsed;
        }

        public static bool HaveAvailableSkills() {
            return pointsCurrent > 0;
        }

        /// <summary>
        /// The fallback of 99 makes a perk of any other tier unaffordable unless 99 points are
        /// held.
        /// </summary>
        public static int TierPointsCost(PerkTier tier) {
            switch (tier) {
                case PerkTier.tier_1:
                    return 1;

                case PerkTier.tier_2:
                    return 2;

                case PerkTier.tier_3:
                    return 3;
            }
            return 99;
        }

        /// <summary>
        /// A perk whose tier is none of the three is stored in perks but in no tier list.
        /// </summary>
        static void RegisterPerk(Perk perk) {
            int index = (int)perk.id;
            perks[index] = perk;
            switch (perk.tier) {
                case PerkTier.tier_1:
                    tier_1.Add(perk);
                    break;

                case PerkTier.tier_2:
                    tier_2.Add(perk);
                    break;

                case PerkTier.tier_3:
                    tier_3.Add(perk);
                    break;
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, and throws for any other tier.
        /// </summary>
        public static List<Perk> GetByTier(PerkTier tier) {
            switch (tier) {
                case PerkTier.tier_1:
                    return tier_1;

                case PerkTier.tier_2:
                    return tier_2;

                case PerkTier.tier_3:
                    return tier_3;
            }
            throw new Exception("Untkown perk tier " + tier);
        }
    }

    #region PlayerState

    /// <summary>
    /// Progress within one level: with min 100, max 740 and current 420, progress is (420 - 100) /
    /// 640 = 0.5.
    /// </summary>
    public struct LevelProgress {
        public int minExpa;
        public int maxExpa;
        public int current;

        public float progress {
            get {
                return (float)(current - minExpa) / (maxExpa - minExpa);
            }
        }

        public LevelProgress(int min, int max, int current) {
            this.minExpa = min;
            this.maxExpa = max;
            this.current = current;
        }
    }

    public static class PlayerState {
        public enum State {
            silver,
            gold,
            fuel,
            expa,
            level,
            maxFuel,
        }

        /// <summary>
        /// Raised without a null check by the Add, Decrement, Update and PerksLerned methods, so
        /// Load must have run to install StandartHandler first.
        /// </summary>
        public static event Action<State> onStateChange;

        public static ulong userID;

        /// <summary>
        /// Seconds between fuel refills. It starts at six minutes and becomes 540 minus the learned
        /// restore bonuses once UpdateFuelRestoreTimeout runs.
        /// </summary>
        public static int fuelRestoreTime = 60 * 6;

        public static int level;
        public static int exp;

        public static int silver;
        public static int gold;

        public static int fuel;
        public static int maxFuel;
        /// <summary>
        /// Absolute LanteTra.Application.localTime at which the next unit of fuel is due; it is
        /// saved and loaded as is.
        /// </summary>
        public static int fuelRestore;

        const int levelsCount = 25;
        /// <summary>
        /// expaMargin[L] is the total experience at which level L advances; expaMargin[L - 1] is
        /// where level L starts.
        /// </summary>
        public static int[] expaMargin;

        public static void Load(Dictionary<string, object> json) {
            silver = json.GetInt("silver", 0);
            gold = json.GetInt("gold", 0);
            exp = json.GetInt("exp", 0);
            level = json.GetInt("level", 1);
            fuel = json.GetInt("fuel", 8);
            fuelRestore = json.GetInt("fuelRestore", 0);
            // Clearing the event before adding StandartHandler keeps repeated loads from stacking
            // it.
            onStateChange = null;
            onStateChange += StandartHandler;
            expaMargin = new int[levelsCount + 1];
            for (int i = 0; i < levelsCount; ++i) {
                switch (i) {
                    case 0:
                        expaMargin[i] = 0;
                        break;

                    case 1:
                        expaMargin[i] = 100;
                        break;

                    default:
                        // For i of 2 and up: i = 2 gives 2 * (1 * 250 + 120) = 740, and i = 3
                        // gives 3 * (2 * 280 + 120) = 2040.
                        expaMargin[i] = i * ((i - 1) * (190 + i * 30) + 120);
                        break;
                }
            }
            // The int.MaxValue sentinel at index 25 stops AddExperiance's level loop at level 25.
            expaMargin[levelsCount] = int.MaxValue;
            Events.Manager.onCharacterPerkLerned += PerksLerned;
        }

        /// <summary>
        /// Migrating to version 1013 resets level, experience, fuel and currencies to fixed
        /// starting values before Load reads them.
        /// </summary>
        public static void Migration(Dictionary<string, object> data, int toVersion) {
            switch (toVersion) {
                case 1013:
                    data["level"] = 1;
                    data["exp"] = 80;
                    data["fuel"] = 8;
                    data["silver"] = 1000;
                    data["gold"] = 0;
                    break;
            }
        }

        static void PerksLerned(Events.Character_Perk_Lerned evnt) {
            switch (evnt.perk) {
                case PerkID.fuel_capacity_T1:
                case PerkID.fuel_capacity_T2:
                case PerkID.fuel_capacity_T3:
                    UpdateMaxFuel();
                    onStateChange(State.maxFuel);
                    break;

                case PerkID.fuel_restore_T1:
                    // fuelRestore is the pending refill time, so moving it back by the same amount
                    // the interval shrinks lets a refill already counting down benefit at once.
                    fuelRestore -= 30;
                    UpdateFuelRestoreTimeout();
                    break;

                case PerkID.fuel_restore_T2:
                    fuelRestore -= 50;
                    UpdateFuelRestoreTimeout();
                    break;

                case PerkID.fuel_restore_T3:
                    fuelRestore -= 70;
                    UpdateFuelRestoreTimeout();
                    break;
            }
        }

        /// <summary>
        /// Maximum fuel is not saved. It is derived from a base of 8 plus 1, 2 and 3 for the
        /// learned capacity tiers (14 with all three), and current fuel is clamped to it.
        /// </summary>
        public static void UpdateMaxFuel() {
            maxFuel = 8;
            if (Perk.IsLearned(PerkID.fuel_capacity_T1)) {
                maxFuel += 1;
            }
            if (Perk.IsLearned(PerkID.fuel_capacity_T2)) {
                maxFuel += 2;
            }
            if (Perk.IsLearned(PerkID.fuel_capacity_T3)) {
                maxFuel += 3;
            }
            if (fuel > maxFuel) {
                fuel = maxFuel;
            }
        }

        /// <summary>
        /// With all three restore tiers learned, the interval is 540 - 30 - 50 - 70 = 390 seconds.
        /// </summary>
        public static void UpdateFuelRestoreTimeout() {
            fuelRestoreTime = 60 * 9; // 9 min
            if (Perk.IsLearned(PerkID.fuel_restore_T1)) {
                fuelRestoreTime -= 30;
            }
            if (Perk.IsLearned(PerkID.fuel_restore_T2)) {
                fuelRestoreTime -= 50;
            }
            if (Perk.IsLearned(PerkID.fuel_restore_T3)) {
                fuelRestoreTime -= 70;
            }
        }

        public static void Save(StringBuilder stream) {
            stream.Append('{');
            stream.Append("\"gold\":").Append(gold);
            stream.Append(",\"silver\":").Append(silver);
            stream.Append(",\"fuel\":").Append(fuel);
            stream.Append(",\"fuelRestore\":").Append(fuelRestore);
            stream.Append(",\"exp\":").Append(exp);
            stream.Append(",\"level\":").Append(level);
            stream.Append('}');
        }

        /// <summary>
        /// The stream reported to Social_Controller is picked from the sign of silverDelta:
        /// unknown_In when positive, unknown_Out when zero or negative.
        /// </summary>
        public static void AddSilver(int silverDelta, CurrencyStream stream) {
            silver += silverDelta;
            onStateChange(State.silver);
            GameProgress.Save();
            if (silverDelta > 0) {
                stream = CurrencyStream.unknown_In;
            } else {
                stream = CurrencyStream.unknown_Out;
            }
            Social_Controller.active.RegisterCurrencyStream(stream, silverDelta);
        }

        public static void AddGold(int goldDelta) {
            gold += goldDelta;
            onStateChange(State.gold);
            GameProgress.Save();
        }

        /// <summary>
        /// A zero delta returns early with no event and no save. The loop can raise several levels
        /// at once: at level 1 with 90 experience, adding 700 gives 790, which passes 100 and 740
        /// but stops below 2040, at level 3.
        /// </summary>
        public static void AddExperiance(int dExpa) {
            if (dExpa == 0) {
                return;
            }
            exp += dExpa;
            onStateChange(State.expa);
            while (expaMargin[level] <= exp) {
                level += 1;
                // StandartHandler reacts to this event before the rewards for the new level are
                // built.
                onStateChange(State.level);
                var rewards = GetLevelupRewards(level);
                // While RewardAction.rewardAvailable is true, the level's rewards are queued at
                // the front as one LevelUp entry; otherwise each is applied at once.
                if (Activty.RewardAction.rewardAvailable) {
                    Activty.RewardAction.AddRewardToBegin(new GUI.Rewards.LevelUp(level, rewards));
                } else {
                    foreach (var reward in rewards) {
                        reward.ApplayReward();
                    }
                }
            }
            GameProgress.Save();
        }

        /// <summary>
        /// Reads expaMargin[level - 1], so level must be at least 1; level 1 spans 0 to 100.
        /// </summary>
        public static LevelProgress GetLevelProgress() {
            return new LevelProgress(expaMargin[level - 1], expaMargin[level], exp);
        }

        public static void DecrementFuel(int count) {
            // The countdown starts only when fuel leaves the full state; while fuel is below
            // maximum, Update keeps advancing fuelRestore itself.
            if (fuel == maxFuel) {
                fuelRestore = LanteTra.Application.localTime + fuelRestoreTime;
            }
            fuel -= count;
            Events.Manager.Resource_FuelDecrement(count);
            onStateChange(State.fuel);
        }

        public static void AddFuel(int count) {
            fuel += count;
            if (fuel > maxFuel) {
                fuel = maxFuel;
            }
            onStateChange(State.fuel);
        }

        /// <summary>
        /// Adds fuelRestoreTime to the previous due time, not to now, so leftover time carries
        /// over. Example: due 1000, interval 540, now 2100, fuel 5 of 8; the due time steps to
        /// 1540, 2080 and 2620, fuel reaches 8, and one fuel event is raised.
        /// </summary>
        public static void Update() {
            if (fuel < maxFuel && LanteTra.Application.localTime > fuelRestore) {
                while (LanteTra.Application.localTime > fuelRestore && fuel < maxFuel) {
                    fuelRestore += fuelRestoreTime;
                    ++fuel;
                }
                onStateChange(State.fuel);
            }
        }

        /// <summary>
        /// Every level gives skill points (3 on multiples of 10, 2 on other multiples of 5,
        /// otherwise 1), money of level * 2000 + 1000 and gold of 11 + 2 * level; levels 2 to 5 add
        /// fixed extras. Level 10 gives 3 points, 21000 money and 31 gold.
        /// </summary>
        public static List<ProgressReward> GetLevelupRewards(int level) {
            var rewards = new List<ProgressReward>(10);
            if (level % 10 == 0) {
                rewards.Add(new Rewards.SkillPoints(Rewards.AdditionSkillpointsSource.levelup, 3));
            } else if (level % 5 == 0) {
                rewards.Add(new Rewards.SkillPoints(Rewards.AdditionSkillpointsSource.levelup, 2));
            } else {
                rewards.Add(new Rewards.SkillPoints(Rewards.AdditionSkillpointsSource.levelup, 1));
            }
            rewards.Add(new Rewards.Money(level * 2000 + 1000));
            rewards.Add(new Rewards.Gold(11 + (level << 1)));
            switch (level) {
                case 2:
                    rewards.Add(new Rewards.Fuel(2));
                    break;

                case 3:
                    rewards.Add(new Rewards.Fuel(2));
                    rewards.Add(new Rewards.Boosters(Boosters.BoosterId.car_sport_fuel_T2, 2));
                    break;

                case 4:
                    rewards.Add(new Rewards.Resources(ResourceID.metall, 3));
                    rewards.Add(new Rewards.Boosters(Boosters.BoosterId.car_sport_fuel_T3, 2));
                    rewards.Add(new Rewards.Fuel(4));
                    break;

                case 5:
                    rewards.Add(new Rewards.Resources(ResourceID.metall, 8));
                    rewards.Add(new Rewards.Resources(ResourceID.aluminium, 6));
                    rewards.Add(new Rewards.Boosters(Boosters.BoosterId.car_nitro_capacity_T3, 2));
                    rewards.Add(new Rewards.Fuel(6));
                    break;
            }
            return rewards;
        }

        static void StandartHandler(State state) {
            switch (state) {
                case State.level:
                    LevelUpHandler();
                    break;
            }
        }

        /// <summary>
        /// At level 2 the training quest is added. Every level-up is logged as a metric, with race
        /// count and game time passed as 0.
        /// </summary>
        static void LevelUpHandler() {
            switch (level) {
                case 2:
                    Quests.Quest.AddQuest(new Quests.Training.LevelUp());
                    break;
            }
            Metrics.LogEvent("pers.levelup", new MetricEventParam("level." + level,
                new MetricEventParam("race.count", 0),
                new MetricEventParam("game.time", 0)
                )
            );
        }
    }

    #endregion

    #region Rewards

    /// <summary>
    /// Base of the rewards GetLevelupRewards builds; subclasses supply ApplayReward and fill the
    /// element that CreateIcon returns.
    /// </summary>
    public abstract class ProgressReward {
        public ProgressReward() {
        }

        /// <summary>
        /// Builds a root whose first child is the hidden icon and whose second child is the hidden
        /// caption; SetIcon and SetText find them by that order and show them when filled.
        /// </summary>
        public virtual LanteTra.UI.Element CreateIcon() { 
            var root = new LanteTra.UI.Rect()
                .Style("height:0.1710sh;width:0.143sh;"); 
            LanteTra.UI.TexturedRect icon = (new LanteTra.UI.TexturedRect()
                .Style("center:0px;width:0.1052sh;height:0.1052sh;")
                .Hide()
                .AppendTo(root) as LanteTra.UI.TexturedRect); 
            var caption = (new LanteTra.UI.Label(new LanteTra.UI.Unit(0.042f, LanteTra.UI.SUnit.screenHeight), LanteTra.UI.TextAlign.center, LanteTra.UI.TextVAlign.top, null)
                .SDF_Effect_Stroke(UnityEngine.Color.black, 0.5f, 0.25f)
                .Style("width:100%;top:0.11sh;")
                .Hide()
                .SetOuter(true, null)
                .AppendTo(root) as LanteTra.UI.Label);
            caption.fontParams.multyline = false; 
            return root;
        }

        /// <summary>
        /// Does nothing when the holder is null, removed, or has no TexturedRect as its first
        /// child.
        /// </summary>
        protected void SetIcon(LanteTra.UI.Element holder, LanteTra.UI.AtlasSprite sprite, LanteTra.UI.SpriteSetMode spriteMode = LanteTra.UI.SpriteSetMode.textureAndSize) {
            if ((holder == null) || holder.removed) {
                return;
            }
            var icon = (holder.firstChild as LanteTra.UI.TexturedRect);
            if (icon == null) {
                return;
            }
            icon.SetSprite(sprite, spriteMode).Show();
        }

        /// <summary>
        /// The bundle arrives through a callback, so the holder is checked inside it, since it may
        /// have been removed while loading. A missing texture is reported as a warning, and the
        /// icon stays hidden.
        /// </summary>
        protected void SetIcon(LanteTra.UI.Element holder, string assetName, string textureName) {
            LanteTra.BundleManager.GetBundle(assetName, (bundle) => {
                if ((holder == null) || holder.removed) {
                    return;
                }
                var icon = (holder.firstChild as LanteTra.UI.TexturedRect);
                if (icon == null) {
                    return;
                }
                UnityEngine.Texture2D texture = bundle.GetObjectOrNull<UnityEngine.Texture2D>(textureName);
                if (texture == null) {
                    LanteTra.Develop.DevTools.Report("Reward texture missing '" + textureName + "'",
                        "Quest reward",
                        LanteTra.Develop.ReportLevel.warning
                    );
                    return;
                }
                icon.SetTexture(texture).Show();
                // Re-applies the square size from CreateIcon after the texture is set.
                icon.Style("width:0.1052sh;height:0.1052sh;");
            }
            );
        }

        protected void SetText(LanteTra.UI.Element holder, string text) {
            // Expects the caption right after the icon, as CreateIcon lays them out; anything else
            // there is reported as a warning and skipped.
            var caption = (holder.firstChild.nextElement as LanteTra.UI.Label);
            if (caption == null) {
                LanteTra.Develop.DevTools.Report("Invalid icon structure for reward " + this.ToString(), "have not icon",
                    LanteTra.Develop.ReportLevel.warning);
                return;
            }
            caption.SetText(text).Show();
        }

        /// <summary>
        /// The default applies nothing; AddExperiance calls this on each level-up reward when
        /// rewards are not queued.
        /// </summary>
        public virtual void ApplayReward() { 
        }
    }

    #endregion
}
