/*
 * Defines a visible, important quest with one DragWinTime step limited to half-length races, paid
 * with money and three kinds of boosters. BeginExecution sends the player to the city map, and
 * Finish opens the next quest.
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
	public class Quest_314 : VisibleQuest
	{
		public Quest_314()
			: base (QuestID.region_3_quest_314, QuestType.important)
		{
			SetName("quest.name.region_3.quest_314");
			// The two times, 18.0 and 17.0, go to the step together with the half filter, so
			// quarter races do not count toward it.
			SetSteps(new QuestStep[]
				{
					new DragWinTime(this, 18.0f, 17.0f, QuestStep.RaceLengthFilter.half, 210)
				});
			SetReward(new ProgressReward[]
				{
					new Money(9800), 
					new DB.Progress.Rewards.Boosters(BoosterId.car_nitro_capacity_T2, 3), 
					new DB.Progress.Rewards.Boosters(BoosterId.economy_card_T2, 1), 
					new DB.Progress.Rewards.Boosters(BoosterId.economy_reward_processing_T2, 3)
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
			// Quest 315 is added after base.Finish and is the only quest that follows.
			AddQuest(QuestID.region_3_quest_315);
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
