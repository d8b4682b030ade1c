namespace DB.Physic.Car.Modificators
{
	// index of CarPhysic.suspensionPhysic: 0,1 back, 2,3 front; odd ones stand at -width (left)
	public static class SuspensionMarker
	{
		/// <summary>
		/// Back axle (index below 2) and odd, so on the left.
		/// </summary>
		public const int rearLeft = 1;
	}
}
