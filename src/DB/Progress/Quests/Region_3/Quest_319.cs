/*
 * Defines a visible, important quest with one DragSpeed step limited to half-length races, paid
 * with money and fuel. BeginExecution sends the player to the city map.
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

namespace DB.Progress.Quests.Region_3
{
	public class Quest_319 : VisibleQuest
	{
		public Quest_319()
			: base (QuestID.region_3_quest_319, QuestType.important)
		{
			SetName("quest.name.region_3.quest_319");
			// The speeds are given in km/h and divided by 3.6, the km/h to m/s factor: 190 becomes
			// about 52.8 and 250 about 69.4.
			SetSteps(new QuestStep[]
				{
					new DragSpeed(this, 190 / 3.6f, 250 / 3.6f, QuestStep.RaceLengthFilter.half, 190)
				});
			SetReward(new ProgressReward[]
				{
					new Money(11500),
					new DB.Progress.Rewards.Fuel(5)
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
			// Quest 320 is added after base.Finish.
			AddQuest(QuestID.region_3_quest_320);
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
