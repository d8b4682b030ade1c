namespace DB.GUI.Race.RaceEnded
{
	// обработка строки награды участника (перки, бустеры): RaceMember.onRewardProcessing
	public delegate void RewardProcessingProcessing(ref DB.Race.RewardItem reward);
}
