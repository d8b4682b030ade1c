namespace DB.Cars
{
	// "type" of a car prefab's drive
	public enum DriveType
	{
		/// <summary>
		/// The underlying values follow declaration order: back=0, front=1, full=2.
		/// </summary>
		back,
		front,
		full
	}
}
