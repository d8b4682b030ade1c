namespace DB.Progress.Rewards
{
	// bit of the "addMask" in progress.sav (Perk.AddAdditionSkillPoint)
	public enum AdditionSkillpointsSource
	{
		common,
		levelup,
		region_3_quest_303
	}
}
