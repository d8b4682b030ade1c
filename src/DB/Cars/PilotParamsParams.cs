using UnityEngine;

namespace DB.Cars
{
	// filled by CarPrefab from "pltShrd"
	public struct PilotParamsParams
	{
		public Vector3 position;
	}
}
