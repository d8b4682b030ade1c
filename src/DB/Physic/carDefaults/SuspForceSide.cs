namespace DB.Physic.carDefaults
{
	// index of CarPhysic.suspensionPhysic: 0,1 back, 2,3 front; odd ones stand at -width (left)
	public enum SuspForceSide
	{
		/// <summary>
		/// The value is the suspensionPhysic index, so left entries must stay odd.
		/// </summary>
		Left_Back = 1,
		Left_Front = 3
	}
}
