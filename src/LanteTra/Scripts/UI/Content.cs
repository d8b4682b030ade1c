namespace LanteTra.UI
{
	/// <summary>
	/// Содержимое сундука: границы количества наград
	/// </summary>
	public class Content
	{
		public int silverMin;
		public int silverMax;
		public int goldMin;
		public int goldMax;
		public int resource_base_min;
		public int resource_base_max;
		public int resource_add_min;
		public int resource_add_max;
		public int booster_normal_min;
		public int booster_normal_max;
		public int booster_special_min;
		public int booster_special_max;
		public int booster_legenadry_min;
		public int booster_legenadry_max;
	}
}
