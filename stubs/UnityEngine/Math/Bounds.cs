// Stand-in for the Unity engine: Bounds, an axis-aligned box given by its centre and size.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		// grows the box to hold the point
		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = center - size * 0.5f;
			Vector3 hi = center + size * 0.5f;
			lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
			hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
			center = (lo + hi) * 0.5f;
			size = hi - lo;
		}
	}
}
