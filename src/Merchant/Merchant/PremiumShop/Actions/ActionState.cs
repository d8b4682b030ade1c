namespace DB.PremiumShop.Actions
{
	// "state" of a shop action in progress.sav
	public enum ActionState
	{
		notPayed,
		active,
		waitTimer,
		bought,
		complited,
		expired
	}
}
