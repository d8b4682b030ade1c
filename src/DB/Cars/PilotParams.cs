using UnityEngine;

namespace DB.Cars
{
	// filled by CarPrefab from "pltShrd"
	public struct PilotParams
	{
		/// <summary>
		/// Only a position is stored; the pilot has no rotation here.
		/// </summary>
		public Vector3 position;
	}
}
