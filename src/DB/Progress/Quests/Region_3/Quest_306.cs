/*
 * Defines a visible, important quest with two steps, SilverInRandom and a FarmResource step for
 * metal, paid with money, a solenoid and a nozzle. BeginExecution sends the player to the city
 * map.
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
	public class Quest_306 : VisibleQuest
	{
		public Quest_306()
			: base (QuestID.region_3_quest_306, QuestType.important)
		{
			SetName("quest.name.region_3.quest_306");
			SetSteps(new QuestStep[]
				{
					new SilverInRandom(this, 10000, 95),
					new FarmResource(this, ResourceID.metall, 10, 85)
				});
			SetReward(new ProgressReward[]
				{
					new Money(8000),
					new Resources(ResourceID.solenoid, 1),
					new Resources(ResourceID.nozzle, 1)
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
			// Finish runs only the base logic, so finishing this quest adds no follow-up quest
			// from here.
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
