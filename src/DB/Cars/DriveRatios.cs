namespace DB.Cars
{
	// filled by CarPrefab: "load"/"unload" in rpm, kept in rad/s
	public struct DriveRatios
	{
		/// <summary>
		/// For example, 6000 rpm is stored as 6000·2π/60 ≈ 628.3 rad/s.
		/// </summary>
		public float load;
		public float unload;
	}
}
