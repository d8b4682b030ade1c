/*
 * Defines a visible, important quest with one WinWithoutNitro step counted only in drag_expert
 * races, paid with money alone. BeginExecution sends the player to the city map.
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
	public class Quest_304 : VisibleQuest
	{
		public Quest_304()
			: base (QuestID.region_3_quest_304, QuestType.important)
		{
			SetName("quest.name.region_3.quest_304");
			// The drag_expert filter limits which races count toward this step, unlike the any
			// filter used by some other quests in this region.
			SetSteps(new QuestStep[]
				{
					new WinWithoutNitro(this, 8, QuestStep.RaceTypeFilter.drag_expert, 90)
				});
			SetReward(new ProgressReward[]
				{
					new Money(9600)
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
			// Both quests are added after the base finish logic, so the chain splits here into 305
			// and 306.
			AddQuest(QuestID.region_3_quest_305);
			AddQuest(QuestID.region_3_quest_306);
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
