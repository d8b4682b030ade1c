using UnityEngine;

namespace DB.Cars
{
	// filled by CarPrefab from "cptCam"
	public struct CockpitCameraParams
	{
		public Vector3 position;
		/// <summary>
		/// Curves map acceleration to camera offsets and pitch. A default struct holds null curves.
		/// </summary>
		public AnimationCurve xOffsetByAccel;
		public AnimationCurve yOffsetByAccel;
		public AnimationCurve pitchByAccel;
	}
}
