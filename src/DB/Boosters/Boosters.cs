/*
 * Defines the concrete boosters, three tiers each: car boosters for preheat, nitro capacity and
 * sport fuel, and character boosters for reaction and gear shifting. Each constructor fixes id,
 * target and tier; tiers 2 and 3 also set a crafting recipe of 5000 or 15000 silver plus several
 * boosters of the previous tier. BindToPlayer runs the base logging and then either subscribes a
 * handler to an event or applies a multiplier or modificator to the physics. IsAvailable overrides
 * switch a booster off for the race types or cars the code rejects, returning a localized reason.
 */
namespace DB.Boosters
{
	using LanteTra;

	using DB.Cards;
	using DB.Cars;
	using DB.Activty;
	using DB.Physic.Car;
	using DB.GUI;
	using DB.Physic.Car.Modificators;
	using DB.Race;

	/// <summary>
	/// Бустер активированного преднагрева авто.
	/// </summary>
	public class Car_Preheat_T1 : Booster
	{
		/// <summary>
		/// Normal tier keeps the unavailable recipe from the base constructor, so it has no
		/// crafting cost.
		/// </summary>
		public Car_Preheat_T1() : base(BoosterId.car_preheat_T1, BoosterTarget.car, CardsTier.normal)
		{
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.onHeatingPreparing += OnHeatingPreparing;
		}

		/// <summary>
		/// Sets preheat to 0.3 in the heating parameters passed by reference, so the change reaches
		/// the caller, then queues a Timer with a 0.75 delay argument that creates a
		/// BoosterActivation for this booster.
		/// </summary>
		void OnHeatingPreparing(ref HeatingParams evnt)
		{
			evnt.preheat = 0.3f;
			new Timer(0.75f, delegate
	                 {
	                 	new BoosterActivation(this, true);
	                 }, "Car_Preheat_T1.OnHeatingPreparing");
		}

		/// <summary>
		/// Roll-on drag races reject every preheat tier with the heating reason; all other race
		/// types allow it.
		/// </summary>
		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			switch (activity.raceDefinition.type)
			{
			case RaceType.rollon_drag:
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.heating"));
			default:
				return new BoosterAvailable(true);
			}
		}
	}

	public class Car_Preheat_T2 : Booster
	{
		public Car_Preheat_T2() : base(BoosterId.car_preheat_T2, BoosterTarget.car, CardsTier.special)
		{
			// Crafting costs 5000 silver and 3 tier 1 preheat boosters.
			_recipe = new BoosterRecipe(5000,
				new BoosterRecipeMaterial(BoosterId.car_preheat_T1, 3));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.onHeatingPreparing += OnHeatingPreparing;
		}

		void OnHeatingPreparing(ref HeatingParams evnt)
		{
			// Same flow as tier 1, with preheat 0.6.
			evnt.preheat = 0.6f;
			new Timer(0.75f, delegate
	                 {
	                 	new BoosterActivation(this, true);
	                 }, "Car_Preheat_T2.OnHeatingPreparing");
		}

		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			switch (activity.raceDefinition.type)
			{
			case RaceType.rollon_drag:
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.heating"));
			default:
				return new BoosterAvailable(true);
			}
		}
	}

	public class Car_Preheat_T3 : Booster
	{
		public Car_Preheat_T3() : base(BoosterId.car_preheat_T3, BoosterTarget.car, CardsTier.legendary)
		{
			// Crafting costs 15000 silver and 3 tier 2 preheat boosters.
			_recipe = new BoosterRecipe(15000,
				new BoosterRecipeMaterial(BoosterId.car_preheat_T2, 3));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.onHeatingPreparing += OnHeatingPreparing;
		}

		void OnHeatingPreparing(ref HeatingParams evnt)
		{
			// Preheat 0.9, the largest of the three tiers.
			evnt.preheat = 0.9f;
			new Timer(0.75f, delegate
	                 {
	                 	new BoosterActivation(this, true);
	                 }, "Car_Preheat_T3.OnHeatingPreparing");
		}

		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			switch (activity.raceDefinition.type)
			{
			case RaceType.rollon_drag:
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.heating"));
			default:
				return new BoosterAvailable(true);
			}
		}
	}

	public class Car_Nitro_Capacity_T1 : Booster
	{
		public Car_Nitro_Capacity_T1() : base(BoosterId.car_nitro_capacity_T1, BoosterTarget.car, CardsTier.normal)
		{
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			// Passes 1.33 to the engine's nitro capacity multiplier; tiers 2 and 3 use 1.75 and
			// 2.35.
			player.physic.engine.SetNitroCapacityMultiplier(1.33f);
		}

		/// <summary>
		/// Cars whose driveNitrous is not enabled get the nitro reason; otherwise the base result,
		/// which is always available.
		/// </summary>
		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			if (!car.driveNitrous.enabled)
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.nitro"));
			return base.IsAvailable(car, activity);
		}
	}

	public class Car_Nitro_Capacity_T2 : Booster
	{
		public Car_Nitro_Capacity_T2() : base(BoosterId.car_nitro_capacity_T2, BoosterTarget.car, CardsTier.special)
		{
			// Nitro recipes take 5 of the previous tier instead of 3.
			_recipe = new BoosterRecipe(5000,
				new BoosterRecipeMaterial(BoosterId.car_nitro_capacity_T1, 5));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.physic.engine.SetNitroCapacityMultiplier(1.75f);
		}

		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			if (!car.driveNitrous.enabled)
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.nitro"));
			return base.IsAvailable(car, activity);
		}
	}

	public class Car_Nitro_Capacity_T3 : Booster
	{
		public Car_Nitro_Capacity_T3() : base(BoosterId.car_nitro_capacity_T3, BoosterTarget.car, CardsTier.legendary)
		{
			_recipe = new BoosterRecipe(15000,
				new BoosterRecipeMaterial(BoosterId.car_nitro_capacity_T2, 5));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.physic.engine.SetNitroCapacityMultiplier(2.35f);
		}

		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			if (!car.driveNitrous.enabled)
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.nitro"));
			return base.IsAvailable(car, activity);
		}
	}

	public class Car_SportFuel_T1 : Booster
	{
		public Car_SportFuel_T1() : base(BoosterId.car_sport_fuel_T1, BoosterTarget.car, CardsTier.normal)
		{
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			// Adds an EnginePowerup of 1.035 to the car physics; tiers 2 and 3 use 1.070 and 1.14.
			// Sport fuel has no IsAvailable override, so every race type allows it.
			player.car.physic.AddModificator(
				new EnginePowerup(1.035f));
		}
	}

	public class Car_SportFuel_T2 : Booster
	{
		public Car_SportFuel_T2() : base(BoosterId.car_sport_fuel_T2, BoosterTarget.car, CardsTier.special)
		{
			_recipe = new BoosterRecipe(5000,
				new BoosterRecipeMaterial(BoosterId.car_sport_fuel_T1, 3));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.car.physic.AddModificator(
				new EnginePowerup(1.070f));
		}
	}

	public class Car_SportFuel_T3 : Booster
	{
		public Car_SportFuel_T3() : base(BoosterId.car_sport_fuel_T3, BoosterTarget.car, CardsTier.legendary)
		{
			_recipe = new BoosterRecipe(15000,
				new BoosterRecipeMaterial(BoosterId.car_sport_fuel_T2, 3));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.car.physic.AddModificator(
				new EnginePowerup(1.14f));
		}
	}

	/// <summary>
	/// Бустер продвинутого резионта.
	/// </summary>
	public class Pers_Reaction_T1 : Booster
	{
		public Pers_Reaction_T1() : base(BoosterId.pers_reaction_T1, BoosterTarget.character, CardsTier.normal)
		{
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.onStartTimingProcess += StartTimingProcess;
		}

		/// <summary>
		/// Scales the start timing through the ref parameter, e.g. 0.40 becomes 0.34 with factor
		/// 0.85; tier 2 uses 0.70 and tier 3 uses 0.50.
		/// </summary>
		void StartTimingProcess(ref float timing)
		{
			timing = timing * 0.85f;
		}

		/// <summary>
		/// Expert drag and roll-on drag both reject every reaction tier.
		/// </summary>
		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			switch (activity.raceDefinition.type)
			{
			case RaceType.expert_drag:
			case RaceType.rollon_drag:
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.reaction"));
			default:
				return new BoosterAvailable(true);
			}
		}
	}

	public class Pers_Reaction_T2 : Booster
	{
		public Pers_Reaction_T2() : base(BoosterId.pers_reaction_T2, BoosterTarget.character, CardsTier.special)
		{
			_recipe = new BoosterRecipe(5000,
				new BoosterRecipeMaterial(BoosterId.pers_reaction_T1, 3));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.onStartTimingProcess += StartTimingProcess;
		}

		void StartTimingProcess(ref float timing)
		{
			timing = timing * 0.70f;
		}

		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			switch (activity.raceDefinition.type)
			{
			case RaceType.expert_drag:
			case RaceType.rollon_drag:
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.reaction"));
			default:
				return new BoosterAvailable(true);
			}
		}
	}

	public class Pers_Reaction_T3 : Booster
	{
		public Pers_Reaction_T3() : base(BoosterId.pers_reaction_T3, BoosterTarget.character, CardsTier.legendary)
		{
			_recipe = new BoosterRecipe(15000,
				new BoosterRecipeMaterial(BoosterId.pers_reaction_T2, 3));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.onStartTimingProcess += StartTimingProcess;
		}

		void StartTimingProcess(ref float timing)
		{
			// With factor 0.50, a timing of 0.40 becomes 0.20.
			timing = timing * 0.50f;
		}

		public override BoosterAvailable IsAvailable(Car car, Activity activity)
		{
			switch (activity.raceDefinition.type)
			{
			case RaceType.expert_drag:
			case RaceType.rollon_drag:
				return new BoosterAvailable(false, Localization.GetString("boosters.unavailable.reaction"));
			default:
				return new BoosterAvailable(true);
			}
		}
	}

	/// <summary>
	/// Бустер профессионального переключения скоростей.
	/// </summary>
	public class Pers_Shifting_T1 : Booster
	{
		public Pers_Shifting_T1() : base(BoosterId.pers_shifting_T1, BoosterTarget.character, CardsTier.normal)
		{
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			// Hooks the gearbox timing processor rather than an event on the race member.
			player.physic.gearBox.onTimingProcessor += TimingProcessing;
		}

		/// <summary>
		/// Multiplies the shift timing by 0.8, e.g. 0.5 becomes 0.4; tier 2 uses 0.55 and tier 3
		/// uses 0.2. Shifting boosters keep the base IsAvailable.
		/// </summary>
		void TimingProcessing(ref float timing)
		{
			timing = timing * 0.8f;
		}
	}

	public class Pers_Shifting_T2 : Booster
	{
		public Pers_Shifting_T2() : base(BoosterId.pers_shifting_T2, BoosterTarget.character, CardsTier.special)
		{
			_recipe = new BoosterRecipe(5000,
				new BoosterRecipeMaterial(BoosterId.pers_shifting_T1, 3));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.physic.gearBox.onTimingProcessor += TimingProcessing;
		}

		void TimingProcessing(ref float timing)
		{
			timing = timing * 0.55f;
		}
	}

	public class Pers_Shifting_T3 : Booster
	{
		public Pers_Shifting_T3() : base(BoosterId.pers_shifting_T3, BoosterTarget.character, CardsTier.legendary)
		{
			_recipe = new BoosterRecipe(15000,
				new BoosterRecipeMaterial(BoosterId.pers_shifting_T2, 3));
		}

		public override void BindToPlayer(RaceMember player)
		{
			base.BindToPlayer(player);
			player.physic.gearBox.onTimingProcessor += TimingProcessing;
		}

		void TimingProcessing(ref float timing)
		{
			// With factor 0.2, a timing of 0.5 becomes 0.1.
			timing = timing * 0.2f;
		}
	}
}
