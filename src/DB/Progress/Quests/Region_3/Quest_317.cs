/*
 * Defines a visible, important quest with one WinRollon step, paid with money and two kinds of
 * boosters. BeginExecution sends the player to the city map, and Finish splits the chain into two
 * quests.
 */
using System.Collections.Generic;
using UnityEngine;

using DB.Progress;
using DB.Progress.MetaData;
using DB.Race;
using DB.Race.Drag;
using DB.Progress.Quests;
using DB.Progress.Quests.Steps;
using DB.Progress.Quests.Steps.Race;
using DB.Progress.Quests.Steps.Resources;
using DB.Progress.Quests.Steps.Economic;
using DB.Progress.Rewards;
using DB.Boosters;

namespace DB.Progress.Quests.Region_3
{
	public class Quest_317 : VisibleQuest
	{
		public Quest_317()
			: base (QuestID.region_3_quest_317, QuestType.important)
		{
			SetName("quest.name.region_3.quest_317");
			SetSteps(new QuestStep[]
				{
					new WinRollon(this, 10, 220)
				});
			// The booster rewards use the full class name so the name is not confused with the
			// imported DB.Boosters namespace.
			SetReward(new ProgressReward[]
				{
					new Money(6000), 
					new DB.Progress.Rewards.Boosters(BoosterId.car_sport_fuel_T2, 2), 
					new DB.Progress.Rewards.Boosters(BoosterId.economy_reward_processing_T2, 4)
				});
		}
		
		public override string iconName { get { return "race"; } }

		public override void BeginExecution()
		{
			GoToCitymap();
		}
			
		public override void Complite()
		{
			base.Complite();
		}
			
		public override void Finish()
		{
			base.Finish();
			// Quests 318 and 319 are both added after base.Finish.
			AddQuest(QuestID.region_3_quest_318);
			AddQuest(QuestID.region_3_quest_319);
		}
			
		public override void Init()
		{
			base.Init();
		}
			
		protected override void Remove()
		{
			base.Remove();
		}
	}
}
