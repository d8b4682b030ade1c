namespace DB
{
	// RaceMember: (CubemapUpdateType)(index==0?1:0), the player's car updates constatnly
	public enum CubemapUpdateType
	{
		/// <summary>
		/// Explicit values, so reordering does not change the numbers.
		/// </summary>
		automate = 0,
		constatnly = 1,
		manual = 2
	}
}
