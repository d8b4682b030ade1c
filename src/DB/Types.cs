namespace DB
{
	/// <summary>
	/// Расширяет enum типа ResourceOpenEvent
	/// </summary>
	public struct ResourceOpenCondition
	{
		public readonly OpenEvent openEvent;
		public int regionFilter;  // 0, если нужно открыть все региона пользователю сразу

		public ResourceOpenCondition(OpenEvent openEvent, int regionFilter)
		{
			this.openEvent = openEvent;
			this.regionFilter = regionFilter;
		}
	}

	/// <summary>
	/// Мини структура, необходимая для проверки достаточности ресурсов
	/// </summary>
	public struct ResourceNeed
	{
		public ResourceID resource;
		public int count;

		/// <summary>
		/// Low 8 bits hold the resource and the rest hold the count. (3 &lt;&lt; 8) | 5 gives count
		/// 3 and resource 5. A negative source gives a negative count.
		/// </summary>
		public ResourceNeed(int source)
		{
			count = source>>8;
			resource = (ResourceID)(source&0b11111111);
		}

		public ResourceNeed(ResourceID resource, int count)
		{
			this.resource = resource;
			this.count = count;
		}
	}
}
