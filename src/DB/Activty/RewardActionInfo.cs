using DB.GUI.Race.RaceEnded.Results;

namespace DB.Activty
{
	/// <summary>
	/// Дополнительная награда за ступень лестницы или босса (Activity.addRewardInfo): экран RewardAction и его параметр
	/// </summary>
	public struct RewardActionInfo
	{
		public RewardActionType id;
		/// <summary>
		/// Passed unchanged to the screen's constructor; regionOpened hands it to RegionOpened.
		/// </summary>
		public int param;

		public RewardActionInfo(RewardActionType id, int param)
		{
			this.id = id;
			this.param = param;
		}
	}
}
