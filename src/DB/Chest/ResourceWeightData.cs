namespace DB.Chest
{
	/// <summary>
	/// Ресурс в таблице сундука: вес при случайном выборе, минимум (гарантия) и максимум штук в одном сундуке
	/// </summary>
	public class ResourceWeightData
	{
		public readonly ResourceID id;
		public readonly int min;
		public readonly int max;
		public readonly int weight;

		/// <summary>
		/// No guarantee and no practical cap, so only the weight decides how many this resource
		/// gets.
		/// </summary>
		public ResourceWeightData(ResourceID id, int weight) : this(id, 0, int.MaxValue, weight)
		{
		}

		public ResourceWeightData(ResourceID id, int min, int max, int weight)
		{
			this.id = id;
			this.min = min;
			this.max = max;
			this.weight = weight;
		}
	}
}
