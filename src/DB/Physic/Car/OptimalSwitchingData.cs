namespace DB.Physic.Car
{
	// PhysicCarGearBox: where the next shift is best/good (rad/s)
	public struct OptimalSwitchingData
	{
		public ShiftingType type;
		public float optimalRatios;
		/// <summary>
		/// Half-widths around optimalRatios; goodZone is the wider band.
		/// </summary>
		public float optimalZone;
		public float goodZone;
	}
}
