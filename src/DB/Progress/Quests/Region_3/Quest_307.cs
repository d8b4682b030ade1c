/*
 * Defines a visible, important quest with one BestShifting step that counts races of any type,
 * paid with money, carbon, a silent block and two springs. BeginExecution sends the player to the
 * city map.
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
	public class Quest_307 : VisibleQuest
	{
		public Quest_307()
			: base (QuestID.region_3_quest_307, QuestType.important)
		{
			SetName("quest.name.region_3.quest_307");
			SetSteps(new QuestStep[]
				{
					new BestShifting(this, 50, QuestStep.RaceTypeFilter.any, false, 160)
				});
			SetReward(new ProgressReward[]
				{
					new Money(7500), 
					new Resources(ResourceID.carbone, 1), 
					new Resources(ResourceID.silentblock, 1), 
					new Resources(ResourceID.spring, 2)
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
			// Finish runs only the base logic, so this branch adds no further quest here.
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
