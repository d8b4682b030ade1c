namespace DB.Cars
{
	// "class" of a car prefab; Autosalon keeps list [(int)carClass], 0 holds every car
	public enum CarClass
	{
		/// <summary>
		/// Zero is also what a prefab gets when its JSON omits "class".
		/// </summary>
		undefined = 0,
		A = 1,
		B = 2,
		C = 3
	}
}
