/*
 * A region boss activity: its boss id and its progress position and length are fixed at
 * construction, while the completion flag stays writable.
 */
namespace DB.Activty
{
	/// <summary>
	/// Босс региона
	/// </summary>
	public class Activity_Boss : Activity
	{
		public readonly int bossId;
		public readonly int progress_current;
		public readonly int progress_length;
		public bool complited;

		public Activity_Boss(int bossId, int progress_current, int progress_length)
		{
			this.bossId = bossId;
			this.progress_current = progress_current;
			this.progress_length = progress_length;
		}
	}
}
