namespace DB.Progress.Rewards
{
	// bit of the "addMask" in progress.sav (Perk.AddAdditionSkillPoint)
	public enum AdditionSkillpointsSource
	{
		/// <summary>
		/// common is 0, and SkillPoints sends it to Perk.AddSkillPoint instead of the mask.
		/// </summary>
		common,
		levelup = common, // PlayerState.GetLevelupRewards: every level's points (Perk.Load counts level - 1 points used)
		region_3_quest_303 = 2
	}
}
