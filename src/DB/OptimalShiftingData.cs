namespace DB
{
	// PhysicCarGearBox: width of the best shifting zone (rpm) and the bonus for a shift in it
	public class OptimalShiftingData
	{
		public int zoneRatios;
		public float bonusPower;
		public float bonusTime;
	}
}
