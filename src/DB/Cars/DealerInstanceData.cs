namespace DB.Cars
{
	// a car that the dealer sells (Autosalon.RegisterPrefab)
	public class DealerInstanceData
	{
		/// <summary>
		/// This is plain data. Fields stay zero or null until the dealer registration fills them.
		/// </summary>
		public CarClass carClass;
		public int rating;
		public int silver;
		public int gold;
		public int model;
		public CarDefenition definition;
	}
}
