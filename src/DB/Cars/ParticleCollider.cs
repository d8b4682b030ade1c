using UnityEngine;

namespace DB.Cars
{
	// burnout smoke box under the car, filled by CarPrefab
	public struct ParticleCollider
	{
		/// <summary>
		/// The box is two-dimensional only, with no height component.
		/// </summary>
		public Vector2 position;
		public Vector2 size;
	}
}
