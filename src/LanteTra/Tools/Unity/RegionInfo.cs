using System.Collections.Generic;
using DB.Activty;
using DB.Cards;
using DB.Conditions;
using DB.GUI.Race.RaceEnded.Results;
using DB.Race;
using LanteTra.Common;

// The entries of a region's definition (Resources regions/region.N, read by Region.ParseDifiniction)
namespace LanteTra.Tools.Unity
{
	/// <summary>
	/// A card that a random race may give: rewards.list/garant[{type, param, flags, ladder, weight, condition}]
	/// </summary>
	public struct RandomRewardsDescription
	{
		public CardType type;
		public int param;
		public int flags;
		public int ladderLevel;
		public int weight;
		public Condition condition;

		public void ParseJSON(Dictionary<string, object> root)
		{
			// The enum casts are not range-checked, so an unknown number becomes an undefined
			// CardType.
			type = (CardType)root.GetInt("type");
			param = root.GetInt("param");
			flags = root.GetInt("flags");
			ladderLevel = root.GetInt("ladder");
			weight = root.GetInt("weight");
			var conditionJSON = root.GetJSON("condition", -1);
			condition = conditionJSON == null ? null : Condition.ParceJSON(conditionJSON);
		}
	}

	/// <summary>
	/// A step of the ladder: ladder.list[{opponent, path, prefab, drag, race, length, map, rewards[{type, param}], addReward{id, param}, win, expa}]
	/// </summary>
	public struct LadderInfo
	{
		public string opponentName;
		public string carInstance;
		public int carPrefab;
		public float drag_402;
		public RaceDefinition raceDefinition;
		public MapID mapId;
		public int rewardCount;
		public CardType reward_1_type, reward_2_type, reward_3_type;
		public int reward_1_param, reward_2_param, reward_3_param;
		public RewardActionInfo addRewardinfo;
		public int winMoney;
		public int winExpa;

		public void ParceJSON(Dictionary<string, object> root)
		{
			opponentName = root.GetString("opponent");
			carInstance = root.GetString("path");
			carPrefab = root.GetInt("prefab");
			drag_402 = root.GetFloat("drag");
			// race and length are cast to their enums without a range check.
			raceDefinition = new RaceDefinition((RaceType)root.GetInt("race"), (RaceLength)root.GetInt("length"));
			mapId = (MapID)root.GetInt("map");
			var rewards = root.GetArray("rewards", 0);
			// Capped at 3. Reward slots past the array's end are read from an empty object and get
			// GetInt's defaults.
			rewardCount = rewards.Count < 3 ? rewards.Count : 3;
			reward_1_type = (CardType)rewards.GetJSON(0, "{}").GetInt("type");
			reward_1_param = rewards.GetJSON(0, "{}").GetInt("param");
			reward_2_type = (CardType)rewards.GetJSON(1, "{}").GetInt("type");
			reward_2_param = rewards.GetJSON(1, "{}").GetInt("param");
			reward_3_type = (CardType)rewards.GetJSON(2, "{}").GetInt("type");
			reward_3_param = rewards.GetJSON(2, "{}").GetInt("param");
			// A missing addReward is parsed as an empty object, so id and param take GetInt's
			// defaults.
			var addReward = root.GetJSON("addReward", "{}");
			addRewardinfo = new RewardActionInfo((RewardActionType)addReward.GetInt("id"), addReward.GetInt("param"));
			winMoney = root.GetInt("win");
			winExpa = root.GetInt("expa");
		}
	}

	/// <summary>
	/// A step of the boss: boss.list[], as a ladder step without win and expa (a boss pays by its cards)
	/// </summary>
	public struct BossInfo
	{
		public string opponentName;
		public string carInstance;
		public int carPrefab;
		public float drag_402;
		public RaceDefinition raceDefinition;
		public MapID mapId;
		public int rewardCount;
		public CardType reward_1_type, reward_2_type, reward_3_type;
		public int reward_1_param, reward_2_param, reward_3_param;
		public RewardActionInfo addRewardinfo;

		public void ParceJSON(Dictionary<string, object> root)
		{
			// Parses through LadderInfo, so a boss entry uses the ladder's keys. win and expa are
			// read and then dropped.
			var step = new LadderInfo();
			step.ParceJSON(root);
			opponentName = step.opponentName;
			carInstance = step.carInstance;
			carPrefab = step.carPrefab;
			drag_402 = step.drag_402;
			raceDefinition = step.raceDefinition;
			mapId = step.mapId;
			rewardCount = step.rewardCount;
			reward_1_type = step.reward_1_type; reward_1_param = step.reward_1_param;
			reward_2_type = step.reward_2_type; reward_2_param = step.reward_2_param;
			reward_3_type = step.reward_3_type; reward_3_param = step.reward_3_param;
			addRewardinfo = step.addRewardinfo;
		}
	}
}
