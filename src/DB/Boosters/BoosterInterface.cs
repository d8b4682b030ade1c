/*
 * Keeps one static registry of every booster kind, indexed by its numeric id, together with the
 * player's owned count of each. Load must run first: it builds the 41-slot array, registers the
 * concrete boosters into their id slots, copies saved amounts in by index and fills the tier
 * colour tables. Save writes the counts back as a JSON-like object with one number per slot, so
 * the amount array keeps the same index-to-id mapping that Load reads. Subclasses fix id, target
 * and tier in their constructors and extend BindToPlayer, which logs the use and reports it to
 * Manager before they attach their effect.
 */
namespace DB.Boosters
{
	using System.Text;
	using System.Collections.Generic;

	using LanteTra;
	using LanteTra.Common;

	using DB.Cars;
	using DB.Cards;
	using DB.Physic.Car;
	using DB.Activty;
	using DB.Race;
	using DB.Events;

	/// <summary>
	/// Базовый класс бустера.
	/// </summary>
	public abstract class Booster
	{
		public readonly BoosterId id;
		public readonly BoosterTarget target;
		public readonly CardsTier tier;
		/// <summary>
		/// Количество бустера.
		/// </summary>
		public int _count;
		/// <summary>
		/// Рецепт для создания.
		/// </summary>
		protected BoosterRecipe _recipe;

		/// <summary>
		/// Slot i holds the booster whose id casts to i; slots with no registered booster stay
		/// null.
		/// </summary>
		private static Booster[] storage;
		/// <summary>
		/// Highest slot index; the array has maxIndex + 1 = 41 entries, so ids 0 to 40 fit.
		/// </summary>
		public const int maxIndex = 40;

		/// <summary>
		/// Four colours per tier, all filled by Load; in each non-none table the first two entries
		/// match and the last two match.
		/// </summary>
		public static UnityEngine.Color[] blotColor_none;
		// нормал
		public static UnityEngine.Color[] blotColor_normal;
		//спец
		public static UnityEngine.Color[] blotColor_special;
		//легендар
		public static UnityEngine.Color[] blotColor_legendary;

		/// <summary>
		/// Every booster starts with an unavailable empty recipe; craftable subclasses replace
		/// _recipe with one whose available flag is true.
		/// </summary>
		protected Booster(BoosterId id, BoosterTarget target, CardsTier tier)
		{
			this.id = id;
			this.target = target;
			this.tier = tier;
			_recipe = new BoosterRecipe();
			_recipe.available = false;
		}

		public int count
		{
			get
			{
				return _count;
			}
		}

		public BoosterRecipe recipe
		{
			get
			{
				return _recipe;
			}
		}

		/// <summary>
		/// Adjusts the owned amount with no bound check; the default step is one.
		/// </summary>
		public void Decrement(int count = 1)
		{
			_count -= count;
		}

		public void Increment(int count = 1)
		{
			_count += count;
		}

		/// <summary>
		/// Logs a nested metric path for the use, e.g. "car", then "tier.1", then "booster.5" for
		/// tier value 1 and id value 5, with the id as the value. Targets other than car and
		/// character skip logging but still reach Manager.Booster_Used. Overrides call this first
		/// and then hook their effect onto the member.
		/// </summary>
		public virtual void BindToPlayer(RaceMember player)
		{
			switch (target)
			{
			case BoosterTarget.car:
				Metrics.LogEvent("boosters.use",
					new MetricEventParam("car",
						new MetricEventParam("tier." + (int)tier,
							new MetricEventParam("booster." + (int)id, id))));
				break;
			case BoosterTarget.character:
				Metrics.LogEvent("boosters.use",
					new MetricEventParam("char",
						new MetricEventParam("tier." + (int)tier,
							new MetricEventParam("booster." + (int)id, id))));
				break;
			default:
				break;
			}

			Manager.Booster_Used(this, player);
		}

		/// <summary>
		/// Default result is usable for any car and activity; overrides return false with a
		/// localized reason.
		/// </summary>
		public virtual BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			return new BoosterAvailable(true);
		}

		public static void Load(Dictionary<string, object> root)
		{
			// The array is rebuilt on every Load, so booster references taken before a reload
			// point at the old instances.
			storage = new Booster[maxIndex + 1];
			InitBoosters();

			// Amounts are matched to slots by array position; positions with no registered booster
			// are skipped, so the 0 that Save writes for an empty slot has no effect.
			var amounts = root.GetArray("amount");
			for (int i = 0; i < amounts.Count; i++)
			{
				var booster = storage[i];
				if (booster == null)
					continue;
				booster._count = amounts.GetInt(i);
			}

			blotColor_none = new UnityEngine.Color[4] {
				new UnityEngine.Color(0.5f,0.5f,0.5f),
				new UnityEngine.Color(0.5f,0.5f,0.5f),
				new UnityEngine.Color(0.5f,0.5f,0.5f),
				new UnityEngine.Color(0.5f,0.5f,0.5f)
			};
			blotColor_normal = new UnityEngine.Color[4] {
				new UnityEngine.Color(0.576f, 0.854f, 0.968f),
				new UnityEngine.Color(0.576f, 0.854f, 0.968f),
				new UnityEngine.Color(0.019f, 0.239f, 0.415f),
				new UnityEngine.Color(0.019f, 0.239f, 0.415f)
			};
			blotColor_special = new UnityEngine.Color[4] {
				new UnityEngine.Color(0.980f, 0.686f, 0.360f),
				new UnityEngine.Color(0.980f, 0.686f, 0.360f),
				new UnityEngine.Color(0.615f, 0.576f, 0.062f),
				new UnityEngine.Color(0.615f, 0.576f, 0.062f)
			};
			blotColor_legendary = new UnityEngine.Color[4] {
				new UnityEngine.Color(0.686f, 0.337f, 0.890f),
				new UnityEngine.Color(0.686f, 0.337f, 0.890f),
				new UnityEngine.Color(0.364f, 0.082f, 0.509f),
				new UnityEngine.Color(0.364f, 0.082f, 0.509f)
			};
		}

		/// <summary>
		/// Writes every slot, empty ones as 0, e.g. {"amount":[3,0,1,...]} with 41 numbers, keeping
		/// positions aligned with what Load expects.
		/// </summary>
		public static void Save(StringBuilder stream)
		{
			stream.Append('{');
			stream.Append("\"amount\":[");
			for (int i = 0; i < storage.Length; i++)
			{
				if (i != 0)
					stream.Append(',');

				var booster = storage[i];

				if (booster == null)
					stream.Append('0');
				else
				{
					stream.Append(storage[i]._count);
				}
			}

			stream.Append("]");

			stream.Append('}');
		}


		static void InitBoosters()
		{
			RegisterBooster(new Car_Preheat_T1());
			RegisterBooster(new Car_Preheat_T2());
			RegisterBooster(new Car_Preheat_T3());
			RegisterBooster(new Car_SportFuel_T1());
			RegisterBooster(new Car_SportFuel_T2());
			RegisterBooster(new Car_SportFuel_T3());
			RegisterBooster(new Car_Nitro_Capacity_T1());
			RegisterBooster(new Car_Nitro_Capacity_T2());
			RegisterBooster(new Car_Nitro_Capacity_T3());
			RegisterBooster(new Pers_Shifting_T1());
			RegisterBooster(new Pers_Shifting_T2());
			RegisterBooster(new Pers_Shifting_T3());
			RegisterBooster(new Pers_Reaction_T1());
			RegisterBooster(new Pers_Reaction_T2());
			RegisterBooster(new Pers_Reaction_T3());
			RegisterBooster(new Economy_Card_Open_T1());
			RegisterBooster(new Economy_Card_Open_T2());
			RegisterBooster(new Economy_Sponsor());
			RegisterBooster(new Economy_Reward_Processing_T1());
			RegisterBooster(new Economy_Reward_Processing_T2());
		}

		static void RegisterBooster(Booster booster)
		{
			// A later registration with the same id overwrites the earlier one.
			storage[(int)booster.id] = booster;
		}

		/// <summary>
		/// Keeps boosters of the given target in id order; with allowEmpty false a booster with
		/// count 0 is left out, with allowEmpty true it is kept.
		/// </summary>
		public static List<Booster> GetFiltred(BoosterTarget target, bool allowEmpty)
		{
			var filtred = new List<Booster>(25);
			for (int i = 0; i < storage.Length; i++)
			{
				var booster = storage[i];
				if (booster == null)
					continue;
				if (booster.target == target)
					if (allowEmpty || booster.count > 0)
						filtred.Add(booster);
			}

			return filtred;
		}

		/// <summary>
		/// The tier filter ignores count, so boosters the player owns none of are included.
		/// </summary>
		public static List<Booster> GetFiltred(CardsTier tier)
		{
			var filtred = new List<Booster>(25);
			for (int i = 0; i < storage.Length; i++)
			{
				var booster = storage[i];
				if (booster == null)
					continue;
				if (booster.tier == tier)
					filtred.Add(booster);
			}

			return filtred;
		}

		/// <summary>
		/// Returns null for an id with no registered booster.
		/// </summary>
		public static Booster GetBooster(BoosterId id)
		{
			return storage[(int)id];
		}

		/// <summary>
		/// The id must be registered, because the slot is dereferenced directly.
		/// </summary>
		public static void AddBooster(BoosterId id, int amount)
		{
			storage[(int)id]._count += amount;
		}
	}
}
