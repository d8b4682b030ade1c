namespace DB.Progress.MetaData
{
	// "state" of GameRate in progress.sav
	public enum RateState
	{
		/// <summary>
		/// Saved as int by GameRate.Save, so these values must keep their order.
		/// </summary>
		none,
		inProgress,
		no,
		rated
	}
}
