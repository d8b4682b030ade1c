namespace DB.Progress
{
	// Wheels.GetPartitionData: opening price of a wheels partition
	public class WheelCost
	{
		public bool openned;
		public int openningCount;
		/// <summary>
		/// Both costs are independent public fields. Nothing here relates them to openned.
		/// </summary>
		public int silverCost;
		public int goldCost;
	}
}
