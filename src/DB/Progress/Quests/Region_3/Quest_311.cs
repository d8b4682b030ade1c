/*
 * Defines a visible, important quest with one RollonReaction step, paid with money, a bearing and
 * two springs. BeginExecution sends the player to the city map, and Finish splits the chain into
 * two quests.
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
	public class Quest_311 : VisibleQuest
	{
		public Quest_311()
			: base (QuestID.region_3_quest_311, QuestType.important)
		{
			SetName("quest.name.region_3.quest_311");
			SetSteps(new QuestStep[]
				{
					new RollonReaction(this, 0.65f, 7, 180)
				});
			SetReward(new ProgressReward[]
				{
					new Money(11000), 
					new Resources(ResourceID.bearing, 1), 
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
			base.Finish();
			// Quests 312 and 313 are added only after base.Finish, so they open as this one
			// closes.
			AddQuest(QuestID.region_3_quest_312);
			AddQuest(QuestID.region_3_quest_313);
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
