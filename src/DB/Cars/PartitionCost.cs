namespace DB.Cars
{
	// Paint.GetPaintCost: opening price of a paint partition
	public class PartitionCost
	{
		public bool openned;
		/// <summary>
		/// The collection count that must be reached before this partition opens.
		/// </summary>
		public int openningCount;
		public int silverCost;
		public int goldCost;
	}
}
