namespace DB.Cars
{
	// filled by CarPrefab from "wheels"
	public struct WheelParams
	{
		public float radius;
		/// <summary>
		/// SuspensionVisual adds this to radius to get the outer tire radius.
		/// </summary>
		public float tyreHeight;
		public float width;
		public float pressure;
	}
}
