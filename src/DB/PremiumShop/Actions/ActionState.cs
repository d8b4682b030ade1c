namespace DB.PremiumShop.Actions
{
	// "state" of a shop action in progress.sav
	public enum ActionState
	{
		// the offer open and unpaid while its timer runs, under the three names its callers use
		notPayed,
		active = notPayed,
		waitTimer = notPayed,
		/// <summary>
		/// The explicit 3 keeps the saved numbers fixed: notPayed, active and waitTimer are 0,
		/// complited 4, expired 5.
		/// </summary>
		bought = 3,
		complited,
		expired
	}
}
