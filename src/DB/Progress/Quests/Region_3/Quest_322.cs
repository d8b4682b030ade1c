/*
 * Defines a visible, important quest with two steps, DragBestStarting and BestShifting over races
 * of any type, paid with money alone. BeginExecution sends the player to the city map.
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
	public class Quest_322 : VisibleQuest
	{
		public Quest_322()
			: base (QuestID.region_3_quest_322, QuestType.important)
		{
			SetName("quest.name.region_3.quest_322");
			SetSteps(new QuestStep[]
				{
					new DragBestStarting(this, 30, false, 150), 
					new BestShifting(this, 100, QuestStep.RaceTypeFilter.any, false, 150)
				});
			SetReward(new ProgressReward[]
				{
					new Money(10000)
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
			// Finish runs only the base logic, so no further quest opens from here.
			base.Finish();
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
