/*
 * Holds a UI perspective setting (pivot, tilt angles, depth factor, scale), with an identity value
 * and two ways to blend settings.
 */
using UnityEngine;

namespace LanteTra.UI
{
	public struct PerspectiveParams
	{
		public Vector2 pivot;
		public Vector2 angle;
		public float zFactor;
		public float scale;

		public static PerspectiveParams identity;

		public PerspectiveParams(Vector2 pivot, Vector2 angle, float zFactor = 0, float scale = 1)
		{
			this.pivot = pivot; this.angle = angle; this.zFactor = zFactor; this.scale = scale;
		}

		static PerspectiveParams()
		{
			identity = new PerspectiveParams(Vector2.zero, Vector2.zero, 0, 1);
		}

		public static PerspectiveParams Lerp(PerspectiveParams src, PerspectiveParams dst, float p)
		{
			return new PerspectiveParams(
				Vector2.Lerp(src.pivot, dst.pivot, p),
				Vector2.Lerp(src.angle, dst.angle, p),
				Mathf.Lerp(src.zFactor, dst.zFactor, p),
				Mathf.Lerp(src.scale, dst.scale, p));
		}
		/// <summary>
		/// Scales the effect by p and keeps the pivot: angles and zFactor are multiplied, and scale
		/// moves from 1 toward its value. For example, scale 2 at p 0.5 gives 1.5.
		/// </summary>
		public static PerspectiveParams operator*(PerspectiveParams dst, float p)
		{
			return new PerspectiveParams(dst.pivot,  dst.angle * p, dst.zFactor * p, 1 + (dst.scale - 1) * p);
		}
	}
}
