namespace DB.Cars
{
	// filled by CarPrefab from "suspension"; the Min/Max ones only when configurable
	public struct SuspensionParams
	{
		/// <summary>
		/// When this is false, the Min/Max fields are left at zero.
		/// </summary>
		public bool configurable;
		public float fixedHeight;
		public float stiffness;
		public float stroke;
		public float damping;
		public float fixedHeightMin;
		public float stiffnessMin;
		public float strokeMin;
		public float dampingMin;
		public float fixedHeightMax;
		public float stiffnessMax;
		public float strokeMax;
		public float dampingMax;
	}
}
