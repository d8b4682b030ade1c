/*
 * Defines a visible, important quest with one BestShifting step over races of any type, paid with
 * money, plastic and wire. BeginExecution sends the player to the city map.
 */
using System.Collections.Generic;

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
	public class Quest_312 : VisibleQuest
	{
		public Quest_312()
			: base (QuestID.region_3_quest_312, QuestType.important)
		{
			SetName("quest.name.region_3.quest_312");
			// The boolean passed here is true, where the other BestShifting steps in this region
			// pass false.
			SetSteps(new QuestStep[]
				{
					new BestShifting(this, 12, QuestStep.RaceTypeFilter.any, true, 180)
				});
			SetReward(new ProgressReward[]
				{
					new Money(9000), 
					new Resources(ResourceID.plastic, 1), 
					new Resources(ResourceID.wire, 1)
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
			// Finish runs only the base logic, so no quest follows from here.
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
