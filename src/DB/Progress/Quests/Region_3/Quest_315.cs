/*
 * Defines a visible, important quest with one WinRandomAtRow step, paid with money, carbon and a
 * spring. BeginExecution sends the player to the city map.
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
	public class Quest_315 : VisibleQuest
	{
		public Quest_315()
			: base (QuestID.region_3_quest_315, QuestType.important)
		{
			SetName("quest.name.region_3.quest_315");
			SetSteps(new QuestStep[]
				{
					new WinRandomAtRow(this, 7, 220)
				});
			SetReward(new ProgressReward[]
				{
					new Money(7300), 
					new Resources(ResourceID.carbone, 1), 
					new Resources(ResourceID.spring, 1)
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
			// The chain goes on to quest 316 alone, added after the base finish logic has run.
			AddQuest(QuestID.region_3_quest_316);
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
