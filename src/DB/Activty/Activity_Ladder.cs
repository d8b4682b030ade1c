/*
 * A ladder step activity with a fixed step index and total length, plus a writable completion
 * flag.
 */
namespace DB.Activty
{
	/// <summary>
	/// Ступень лестницы региона
	/// </summary>
	public class Activity_Ladder : Activity
	{
		public readonly int currentStep;
		public readonly int totalLength;
		public bool complited;

		public Activity_Ladder(int currentStep, int totalLength)
		{
			this.currentStep = currentStep;
			this.totalLength = totalLength;
		}
	}
}
