/*
 * Defines a visible, important race quest with one drag step, paid with money, plastic, metal and
 * fuel. BeginExecution sends the player to the city map, and Finish branches the chain into two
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
	public class Quest_302 : VisibleQuest
	{
		public Quest_302()
			: base (QuestID.region_3_quest_302, QuestType.important)
		{
			SetName("quest.name.region_3.quest_302");
			SetSteps(new QuestStep[]
				{
					new DragBestStartingAndHeating(this, 5, 150)
				});
			SetReward(new ProgressReward[]
				{
					new Money(8500), 
					new Resources(ResourceID.plastic, 1), 
					new Resources(ResourceID.metall, 3),
					new DB.Progress.Rewards.Fuel(10)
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
			// Both follow-up quests are added after base.Finish has run, so the chain splits here
			// into 303 and 304.
			AddQuest(QuestID.region_3_quest_303);
			AddQuest(QuestID.region_3_quest_304);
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
