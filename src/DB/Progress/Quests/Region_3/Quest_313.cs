/*
 * Defines a visible, important quest with two steps, GoodShifting and DragGoodStarting, paid with
 * money, two bolts and a clamp. BeginExecution sends the player to the city map.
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
	public class Quest_313 : VisibleQuest
	{
		public Quest_313()
			: base (QuestID.region_3_quest_313, QuestType.important)
		{
			SetName("quest.name.region_3.quest_313");
			SetSteps(new QuestStep[]
				{
					new GoodShifting(this, 60, 110), 
					new DragGoodStarting(this, 20, 110)
				});
			SetReward(new ProgressReward[]
				{
					new Money(7500), 
					new Resources(ResourceID.bolt, 2), 
					new Resources(ResourceID.clamp, 1)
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
			// Quest 314 is the single follow-up, added after the base finish logic.
			AddQuest(QuestID.region_3_quest_314);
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
