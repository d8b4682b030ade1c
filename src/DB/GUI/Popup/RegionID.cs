namespace DB.GUI.Popup
{
	// id of a region (Region.Get(id))
	public static class RegionID
	{
		/// <summary>
		/// Plain int constants, consecutive from 0.
		/// </summary>
		public const int region_a = 0;
		public const int region_b = 1;
		public const int region_c = 2;
	}
}
