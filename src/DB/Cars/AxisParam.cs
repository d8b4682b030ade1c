using UnityEngine;

namespace DB.Cars
{
	// filled by CarPrefab from "axis": width, x, y
	public struct AxisParam
	{
		/// <summary>
		/// A struct, so a copy taken from CarPrefab does not change its source.
		/// </summary>
		public float width;
		public Vector2 basePoint;
	}
}
