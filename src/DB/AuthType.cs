namespace DB
{
	// none: not signed in (also a failed sign-in)
	public enum AuthType
	{
		/// <summary>
		/// First value, so an unset AuthType field reads as none.
		/// </summary>
		none,
		local,
		playService
	}
}
