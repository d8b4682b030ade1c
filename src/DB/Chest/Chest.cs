/*
 * Describes a chest by type, seed and tier, and rolls its cards from that seed. It also holds
 * static storage state: the slots, the free-chest timer and the global chest tier. Create turns a
 * type and tier into a tiered subclass. CreateContent adds silver, gold, base and crafted
 * resources, three tiers of boosters and collection items, in that fixed order. Load must run
 * before any slot query because it allocates the slot array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.Boosters;
using DB.Cards;
using DB.Progress;
using DB.Progress.Collections;
using LanteTra.Common;
using LanteTra.Tools.Unity;

namespace DB.Chest
{
	/// <summary>
	/// Сундук: содержимое по таблице (Small_T1..Huge_T3, Shop_*, Free_T3), открытие.
	/// Статика: 4 слота хранилища, бесплатный сундук по таймеру, уровень сундуков (открытый регион), сохранение в progress.sav
	/// </summary>
	public class Chest
	{
		/// <summary>
		/// Every slot loop here, along with Load and Save, runs over exactly this many slots.
		/// </summary>
		public const int slotCount = 4;
		/// <summary>
		/// 14400 added to the local clock by ResetCooldown; the free chest is ready again once the
		/// clock passes that point.
		/// </summary>
		public const int freeChestCooldown = 4 * 3600;

		public readonly ChestType type;
		public readonly int seed;
		public string chestModel;
		public Content content = new Content();
		/// <summary>
		/// Set only by Create and saved per slot, so a reloaded chest keeps the tier it was made
		/// with.
		/// </summary>
		private int tier;

		protected Chest(ChestType type, int seed)
		{
			this.type = type;
			this.seed = seed;
		}

		public virtual int GetOpeningTime()
		{
			return 0;
		}

		public virtual int GetPrice()
		{
			return 0;
		}

		public virtual List<ResourceWeightData> GetResourcesList()
		{
			return new List<ResourceWeightData>();
		}

		public void Open(OpenChestSource source, Action onComplited = null)
		{
			new DB.GUI.Chests.ChestOpening(this, onComplited);
			Events.Manager.Chest_Opened(this, source);
			GameProgress.Save();
		}

		#region Content
		public virtual List<BonusCard> CreateContent()
		{
			List<BonusCard> cards = new List<BonusCard>(16);
			// Pushed with the chest's seed and popped after the last roll, so every roll below
			// runs under that state and the caller's random state is put back.
			Common.PushRandomState(seed);

			// Integer Range excludes its max, hence the +1: silverMin 10 and silverMax 20 give 10
			// to 20 inclusive, and a roll of zero adds no card.
			int silver = UnityEngine.Random.Range(content.silverMin, content.silverMax + 1);
			if (silver > 0) { cards.Add(new SilverCard(silver)); }
			int gold = UnityEngine.Random.Range(content.goldMin, content.goldMax + 1);
			if (gold > 0) { cards.Add(new GoldCard(gold)); }

			List<ResourceWeightData> resources = GetResourcesList();
			// Base resources, those without crafting materials, draw from one point budget and
			// crafted ones from a second.
			AddResources(cards, resources, true, Points(content.resource_base_min, content.resource_base_max));
			AddResources(cards, resources, false, Points(content.resource_add_min, content.resource_add_max));

			AddBoosters(cards, CardsTier.normal, Points(content.booster_normal_min, content.booster_normal_max));
			AddBoosters(cards, CardsTier.special, Points(content.booster_special_min, content.booster_special_max));
			AddBoosters(cards, CardsTier.legendary, Points(content.booster_legenadry_min, content.booster_legenadry_max));

			AddCollection(cards, Points(content.collection_min, content.collection_max));

			Common.PopRandomSeed();
			return cards;
		}

		// очки содержимого в карты: 10 очков - одна штука
		static int Points(int min, int max)
		{
			// Both bounds are inclusive and the division truncates: a roll of 35 gives 3, and
			// anything under 10 gives 0.
			return UnityEngine.Random.Range(min, max + 1) / 10;
		}

		static bool IsBaseResource(ResourceID id)
		{
			ResourceNeed[] materials = Resource.GetResource(id).materials;
			return materials == null || materials.Length == 0;
		}

		static void AddResources(List<BonusCard> cards, List<ResourceWeightData> list, bool baseResources, int count)
		{
			List<ResourceWeightData> candidates = list.FindAll(r => IsBaseResource(r.id) == baseResources);
			int[] amount = new int[candidates.Count];
			// Minimums are granted in list order until the count runs out: minimums 2 and 3 with
			// count 4 give 2 and 2.
			for (int i = 0; i < candidates.Count && count > 0; ++i)
			{
				int garant = Math.Min(candidates[i].min, count);
				amount[i] = garant;
				count -= garant;
			}
			// Each leftover unit goes to a weighted pick among candidates still below their max;
			// once all are full, the rest is dropped.
			for (; count > 0; --count)
			{
				int totalWeight = 0;
				for (int i = 0; i < candidates.Count; ++i)
				{
					if (amount[i] < candidates[i].max) { totalWeight += candidates[i].weight; }
				}
				if (totalWeight == 0) { break; }
				// Subtracts the weights of eligible candidates until rnd goes negative: weights 1
				// and 3 with rnd 2 skip the first (2-1=1) and pick the second (1-3<0).
				int rnd = UnityEngine.Random.Range(0, totalWeight);
				for (int i = 0; i < candidates.Count; ++i)
				{
					if (amount[i] >= candidates[i].max) { continue; }
					rnd -= candidates[i].weight;
					if (rnd < 0)
					{
						amount[i]++;
						break;
					}
				}
			}
			for (int i = 0; i < candidates.Count; ++i)
			{
				if (amount[i] > 0) { cards.Add(new ResourceCard(candidates[i].id, amount[i])); }
			}
		}

		static void AddBoosters(List<BonusCard> cards, CardsTier tier, int count)
		{
			// A tier without boosters returns before drawing, which also changes the random values
			// the later rolls receive.
			List<Booster> boosters = Booster.GetFiltred(tier);
			if (boosters.Count == 0) { return; }
			int[] amount = new int[boosters.Count];
			for (int i = 0; i < count; ++i)
			{
				amount[UnityEngine.Random.Range(0, boosters.Count)]++;
			}
			for (int i = 0; i < boosters.Count; ++i)
			{
				if (amount[i] > 0) { cards.Add(new BoosterCard(boosters[i].id, amount[i])); }
			}
		}

		static readonly CollectionItemID[] collectionItems = { CollectionItemID.paints, CollectionItemID.styling, CollectionItemID.wheels };

		static void AddCollection(List<BonusCard> cards, int count)
		{
			int[] amount = new int[collectionItems.Length];
			for (int i = 0; i < count; ++i)
			{
				amount[UnityEngine.Random.Range(0, collectionItems.Length)]++;
			}
			for (int i = 0; i < collectionItems.Length; ++i)
			{
				if (amount[i] > 0) { cards.Add(new CollectionItemCard(collectionItems[i], amount[i])); }
			}
		}
		#endregion

		#region Static
		private static ChestSlot[] slots;
		private static int freeChestTime;
		private static bool freeChestReady;
		private static int _globalChestTier = 1;

		// уровень сундуков - номер последнего открытого региона
		public static int globalChestTier
		{
			get { return _globalChestTier; }
			set
			{
				if (_globalChestTier == value) { return; }
				_globalChestTier = value;
				Events.Manager.Chest_TierUpgraded(value);
				GameProgress.Save();
			}
		}

		public static Chest Create(ChestType type, int seed, int tier)
		{
			// -1 means choose: a fresh random seed, or the current global tier.
			if (seed == -1) { seed = GetChestSeed(); }
			if (tier == -1) { tier = _globalChestTier; }
			Chest chest = null;
			switch (type)
			{
				case ChestType.small:
					// Tier 1 or below builds T1, exactly 2 builds T2, and higher builds T3; shop
					// chests start at T2, and the free chest ignores tier.
					chest = tier <= 1 ? new Small_T1(seed) : tier == 2 ? (Chest)new Small_T2(seed) : new Small_T3(seed);
					break;
				case ChestType.medium:
					chest = tier <= 1 ? new Medium_T1(seed) : tier == 2 ? (Chest)new Medium_T2(seed) : new Medium_T3(seed);
					break;
				case ChestType.huge:
					chest = tier <= 1 ? new Huge_T1(seed) : tier == 2 ? (Chest)new Huge_T2(seed) : new Huge_T3(seed);
					break;
				case ChestType.shop_small:
					chest = tier <= 2 ? new Shop_Small_T2(seed) : (Chest)new Shop_Small_T3(seed);
					break;
				case ChestType.shop_medium:
					chest = tier <= 2 ? new Shop_Medium_T2(seed) : (Chest)new Shop_Medium_T3(seed);
					break;
				case ChestType.shop_huge:
					chest = tier <= 2 ? new Shop_Huge_T2(seed) : (Chest)new Shop_Huge_T3(seed);
					break;
				case ChestType.free:
					chest = new Free_T3(seed);
					break;
			}
			// The tier is kept as given, not clamped: tier 7 builds a T3 chest but records and
			// saves 7.
			chest.tier = tier;
			return chest;
		}

		public static int GetChestSeed()
		{
			return Common.GenerateRandomSeed();
		}

		public static ChestSlot GetSlotState(int index)
		{
			// No range check: index must be 0 to 3, and Load must already have run.
			return slots[index];
		}

		// открывать можно только один сундук за раз
		public static bool OpeningAllow()
		{
			for (int i = 0; i < slotCount; ++i)
			{
				if (slots[i].state == ChestSlotState.openning) { return false; }
			}
			return true;
		}

		// в хранилище есть что забрать или что начать открывать
		public static bool ActionAvailable()
		{
			bool opening = OpeningAllow();
			for (int i = 0; i < slotCount; ++i)
			{
				ChestSlotState state = slots[i].state;
				if (state == ChestSlotState.opened || (state == ChestSlotState.full && opening)) { return true; }
			}
			return false;
		}

		// случайный сундук в награду возможен, пока есть пустой слот
		public static bool AllowRandomLoot()
		{
			for (int i = 0; i < slotCount; ++i)
			{
				if (slots[i].state == ChestSlotState.empty) { return true; }
			}
			return false;
		}

		// случайный сундук уровня tier в первый пустой слот: малый 60%, средний 30%, большой 10%
		public static Chest AddChestToSlot(int tier)
		{
			// Only the first empty slot is filled; with none, the method returns null.
			for (int i = 0; i < slotCount; ++i)
			{
				ChestSlot slot = slots[i];
				if (slot.state != ChestSlotState.empty) { continue; }
				// Draws from the current global random state; the new chest still gets its own
				// fresh seed.
				float rnd = UnityEngine.Random.value;
				ChestType type = rnd < 0.6f ? ChestType.small : rnd < 0.9f ? ChestType.medium : ChestType.huge;
				Chest chest = Create(type, GetChestSeed(), tier);
				slot.SetChest(chest, ChestSlotState.full, 0);
				Events.Manager.Chest_AddedToStorage(chest);
				GameProgress.Save();
				return chest;
			}
			return null;
		}

		public static int GetFreeCooldown()
		{
			// Clamped at zero: free time 5000 at local time 4000 gives 1000.
			int time = freeChestTime - LanteTra.Application.localTime;
			return time > 0 ? time : 0;
		}

		public static void ResetCooldown()
		{
			freeChestTime = LanteTra.Application.localTime + freeChestCooldown;
			freeChestReady = false;
			Events.Manager.Chest_FreeChestChanged(false);
			GameProgress.Save();
		}

		public static void Update()
		{
			for (int i = 0; i < slotCount; ++i)
			{
				slots[i].Update();
			}
			// The flag makes the event fire once per cooldown rather than on every update;
			// ResetCooldown clears it.
			if (!freeChestReady && GetFreeCooldown() == 0)
			{
				freeChestReady = true;
				Events.Manager.Chest_FreeChestChanged(true);
			}
		}

		public static void Load(Dictionary<string, object> root)
		{
			_globalChestTier = root.GetInt("tier", 1);
			freeChestTime = root.GetInt("free", 0);
			// Not saved: the next Update recomputes it and raises the event if the timer has
			// already run out.
			freeChestReady = false;
			LanteTra.Application.onApplicationRestartPreparing += ChestSlot.RestartPreparing;
			slots = new ChestSlot[slotCount];
			List<object> slotArray = root.GetArray("slots", slotCount);
			for (int i = 0; i < slotCount; ++i)
			{
				ChestSlot slot = new ChestSlot();
				Dictionary<string, object> slotJSON = slotArray.GetJSON(i, null);
				// An empty object, as Save writes for an empty slot, leaves the slot empty.
				if (slotJSON != null && slotJSON.Count != 0)
				{
					Chest chest = Create((ChestType)slotJSON.GetInt("type"), slotJSON.GetInt("seed"), slotJSON.GetInt("tier"));
					slot.SetChest(chest, (ChestSlotState)slotJSON.GetInt("state"), slotJSON.GetInt("time"));
				}
				slots[i] = slot;
			}
		}

		public static void Save(StringBuilder stream)
		{
			stream.Append('{');
			stream.Append("\"tier\":").Append(_globalChestTier);
			stream.Append(",\"free\":").Append(freeChestTime);
			stream.Append(",\"slots\":[");
			for (int i = 0; i < slotCount; ++i)
			{
				if (i != 0) { stream.Append(','); }
				stream.Append('{');
				ChestSlot slot = slots[i];
				// An empty slot is written as {}, so every slot keeps its position in the array.
				if (slot.chest != null)
				{
					stream.Append("\"type\":").Append((int)slot.chest.type);
					stream.Append(",\"seed\":").Append(slot.chest.seed);
					stream.Append(",\"tier\":").Append(slot.chest.tier);
					stream.Append(",\"state\":").Append((int)slot.state);
					// openTime is the absolute deadline on the local clock, not the remaining
					// delay.
					stream.Append(",\"time\":").Append(slot.openTime);
				}
				stream.Append('}');
			}
			stream.Append(']');
			stream.Append('}');
		}
		#endregion
	}
}
