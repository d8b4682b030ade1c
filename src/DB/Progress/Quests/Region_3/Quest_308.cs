/*
 * Defines a visible, important quest with one DragWinTime step limited to quarter-length races,
 * paid with money, gold, an air damper and a chip. BeginExecution sends the player to the city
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
	public class Quest_308 : VisibleQuest
	{
		public Quest_308()
			: base (QuestID.region_3_quest_308, QuestType.important)
		{
			SetName("quest.name.region_3.quest_308");
			// The step receives two times, 12.5 and 11.2, plus a length filter, so only quarter
			// races count toward it.
			SetSteps(new QuestStep[]
				{
					new DragWinTime(this, 12.5f, 11.2f, QuestStep.RaceLengthFilter.quarter, 200)
				});
			SetReward(new ProgressReward[]
				{
					new Money(8200), 
					new Gold(10), 
					new Resources(ResourceID.airDampher, 1), 
					new Resources(ResourceID.chip, 1)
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
			// Only one quest follows here, 309, added after the base finish logic.
			AddQuest(QuestID.region_3_quest_309);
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
