namespace DB.Cards
{
	// order of the blot colours in Booster
	public enum CardsTier
	{
		none,
		normal,
		special,
		legendary,
		/// <summary>
		/// Booster keeps no blot colour set for collection.
		/// </summary>
		collection
	}
}
