namespace DB.PremiumShop.Actions
{
	// "id" of a shop action in progress.sav
	public enum ShopActionID
	{
		/// <summary>
		/// Stored as an int under "id", so reordering changes which class a saved action loads as.
		/// </summary>
		none,
		pack_boosters,
		cars_NSX,
		cars_gt86,
		misk_nigration_12
	}
}
