namespace DB.Cards
{
	/// <summary>
	/// Where a bonus card comes from: a race or a chest.
	/// </summary>
	public enum CardSource
	{
		race,
		chest
	}
}
