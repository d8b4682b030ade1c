/*
 * Defines a visible, important quest with two steps, a WinRandom step and a BestShifting step
 * limited to drag_expert races. It pays money, three kinds of resources and one skill point booked
 * under this quest's own source id; BeginExecution sends the player to the city map.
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
	public class Quest_303 : VisibleQuest
	{
		public Quest_303()
			: base (QuestID.region_3_quest_303, QuestType.important)
		{
			SetName("quest.name.region_3.quest_303");
			SetSteps(new QuestStep[]
				{
					new WinRandom(this, 50, 90),
					new BestShifting(this, 100, QuestStep.RaceTypeFilter.drag_expert, false, 90)
				});
			SetReward(new ProgressReward[]
				{
					new Money(16000), 
					new SkillPoints(AdditionSkillpointsSource.region_3_quest_303, 1),
					new Resources(ResourceID.metall, 5), 
					new Resources(ResourceID.aluminium, 4), 
					new Resources(ResourceID.chip, 2)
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
			// Finish runs only the base logic, so this branch of the chain adds no further quest
			// here.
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
