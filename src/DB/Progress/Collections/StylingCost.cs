namespace DB.Progress.Collections
{
	// Styling: how many collection items open the next styling variant
	public class StylingCost
	{
		public bool openned;
		public int openningCount;
	}
}
