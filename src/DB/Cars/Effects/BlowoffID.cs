namespace DB.Cars.Effects
{
	// "id" of a car prefab's blowoff
	public enum BlowoffID
	{
		/// <summary>
		/// none is the default value, 0. Blowoff's switch handles only standart.
		/// </summary>
		none,
		standart,
		disabled
	}
}
