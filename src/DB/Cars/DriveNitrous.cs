namespace DB.Cars
{
	// CarPrefab.GetDriveNitrous sums "torq" and "time" of the variants that apply
	public struct DriveNitrous
	{
		/// <summary>
		/// The default value is disabled, with zero torque and zero time.
		/// </summary>
		public bool enabled;
		public float torque;
		public float time;
	}
}
