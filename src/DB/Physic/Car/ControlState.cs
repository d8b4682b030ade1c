namespace DB.Physic.Car
{
	// driver input of CarPhysic
	public struct ControlState
	{
		public float throttle;
		/// <summary>
		/// Radians, because CalculateSuspension subtracts it from π/2. The sign picks which front
		/// wheel gets the full angle.
		/// </summary>
		public float steerAngle;
	}
}
