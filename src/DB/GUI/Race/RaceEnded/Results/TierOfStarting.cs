namespace DB.GUI.Race.RaceEnded.Results
{
	// ProgressState.startingTier: качество старта (Drag_Base.CheckClassicStarting и др.)
	public static class TierOfStarting
	{
		/// <summary>
		/// Values for ProgressState.startingTier; other values have no named tier.
		/// </summary>
		public const int tier_good = 1;
		public const int tier_best = 2;
	}
}
