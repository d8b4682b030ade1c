namespace DB.Chest
{
	/// <summary>
	/// Содержимое сундука: серебро и золото - штуки, остальное - очки (10 очков = 1 карта)
	/// </summary>
	public class Content
	{
		/// <summary>
		/// Both bounds are inclusive, because CreateContent adds 1 to max before drawing.
		/// </summary>
		public int goldMin, goldMax;
		public int silverMin, silverMax;
		public int resource_add_min, resource_add_max;
		public int resource_base_min, resource_base_max;
		public int booster_normal_min, booster_normal_max;
		public int booster_special_min, booster_special_max;
		public int booster_legenadry_min, booster_legenadry_max;
		public int collection_min, collection_max;
	}
}
