/*
 * Defines a visible, important quest with two steps, UsingFuel and SpendBoosters, paid with money,
 * a reaction booster and plastic. BeginExecution sends the player to the city map.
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
using DB.Boosters;

namespace DB.Progress.Quests.Region_3
{
	public class Quest_318 : VisibleQuest
	{
		public Quest_318()
			: base (QuestID.region_3_quest_318, QuestType.important)
		{
			SetName("quest.name.region_3.quest_318");
			SetSteps(new QuestStep[]
				{
					new UsingFuel(this, 30, 80), 
					new SpendBoosters(this, 20, 110)
				});
			SetReward(new ProgressReward[]
				{
					new Money(8000), 
					new DB.Progress.Rewards.Boosters(BoosterId.pers_reaction_T3, 2), 
					new Resources(ResourceID.plastic, 2)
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
			// Finish runs only the base logic, so no quest follows from here and this branch of
			// the chain ends.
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
