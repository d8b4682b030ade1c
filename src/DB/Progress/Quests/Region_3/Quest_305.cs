/*
 * Defines a visible, important quest with one ExpertRection step, paid with money, plastic and
 * carbon. BeginExecution sends the player to the city map, and Finish splits the chain into two
 * new quests.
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
	public class Quest_305 : VisibleQuest
	{
		public Quest_305()
			: base (QuestID.region_3_quest_305, QuestType.important)
		{
			SetName("quest.name.region_3.quest_305");
			SetSteps(new QuestStep[]
				{
					new ExpertRection(this, 0.15f, 8, 175)
				});
			SetReward(new ProgressReward[]
				{
					new Money(8500), 
					new Resources(ResourceID.plastic, 2), 
					new Resources(ResourceID.carbone, 1)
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
			// Quests 307 and 308 are added only after base.Finish, so neither opens before this
			// quest has closed.
			AddQuest(QuestID.region_3_quest_307);
			AddQuest(QuestID.region_3_quest_308);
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
