/*
 * Defines a visible, important quest with two steps, WinNoHeating and WithoutShifting, paid with
 * money, rubber and nitro capacity boosters. BeginExecution sends the player to the city map, and
 * Finish leads into quest 302, which later splits into 303 and 304.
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
	public class ThroughHardship : VisibleQuest
	{
		public ThroughHardship()
			: base (QuestID.region_3_ThroughHardship, QuestType.important)
		{
			SetName("quest.name.region_3.thoughHardship");
			SetSteps(new QuestStep[]
				{
					new WinNoHeating(this, 0.25f, 6, 80), 
					new WithoutShifting(this, 5, QuestStep.RaceTypeFilter.any, 80)
				});
			SetReward(new ProgressReward[]
				{
					new Money(8700), 
					new Resources(ResourceID.rubber, 1),
					new DB.Progress.Rewards.Boosters(DB.Boosters.BoosterId.car_nitro_capacity_T2, 2)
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
			// Quest 302 is added only after base.Finish, so it opens as this quest closes.
			Quest.AddQuest(QuestID.region_3_quest_302);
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
