namespace DB.Progress.Achivements
{
	// "id" of an achivement in progress.sav
	public enum AchivementId
	{
		race_winner,
		/// <summary>
		/// race_burnout is counted by Burnout, which needs 50 qualifying heatings.
		/// </summary>
		race_burnout,
		resource_sixth_sense
	}
}
