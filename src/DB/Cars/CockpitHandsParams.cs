using UnityEngine;

namespace DB.Cars
{
	// filled by CarPrefab from "cptHand": sw - steering wheel, gbx - gearbox lever
	public struct CockpitHandsParams
	{
		/// <summary>
		/// A default struct leaves every vector at the origin and every float at zero.
		/// </summary>
		public Vector3 position;
		public Vector3 swPosition;
		public float swAngle;
		public float swRadius;
		public float swHeight;
		public float girth;
		public float swRoll;
		public Vector3 gbxPosition;
	}
}
