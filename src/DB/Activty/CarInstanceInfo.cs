namespace DB.Activty
{
	// a car of a region's definition: instance file, its variant, the prefab (model) and the ladder steps it races on
	public struct CarInstanceInfo
	{
		public string path;
		public int variant;
		public int prefabID;
		public float drag_402;
		public int stageMin;
		public int stageMax;

		/// <summary>
		/// drag_402 of 0 means unknown, and Activity.GetDifficulty then returns 2. stageMin and
		/// stageMax are inclusive ladder levels.
		/// </summary>
		public CarInstanceInfo(string path, int variant, int prefabID)
		{
			this.path = path;
			this.variant = variant;
			this.prefabID = prefabID;
			drag_402 = 0;
			stageMin = 0;
			stageMax = 0;
		}
	}
}
