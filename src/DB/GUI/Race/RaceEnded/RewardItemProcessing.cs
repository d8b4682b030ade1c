namespace DB.GUI.Race.RaceEnded
{
	// обработка строки награды участника (перки, бустеры): RaceMember.onRewardProcessing
	public delegate void RewardItemProcessing(ref DB.Race.RewardItem reward);
}
