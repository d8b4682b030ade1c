/*
 * Defines a visible, important quest with one DragPerfectRace step, paid with money and gold.
 * BeginExecution sends the player to the city map, and Finish splits the chain into two final
 * quests.
 */
using System.Collections.Generic;
using UnityEngine;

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
	public class Quest_320 : VisibleQuest
	{
		public Quest_320()
			: base (QuestID.region_3_quest_320, QuestType.important)
		{
			SetName("quest.name.region_3.quest_320");
			SetSteps(new QuestStep[]
				{
					new DragPerfectRace(this, 8, 190)
				});
			SetReward(new ProgressReward[]
				{
					new Money(6000), 
					new Gold(10)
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
			// Quests 321 and 322 are added after base.Finish and are the last ones this chain
			// opens.
			AddQuest(QuestID.region_3_quest_321);
			AddQuest(QuestID.region_3_quest_322);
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
