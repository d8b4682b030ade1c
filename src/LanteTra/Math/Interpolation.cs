/*
 * Static curve formulas: quadratic and cubic Bézier points, the cubic's tangent and cubic Hermite
 * blends. None of them clamp t, so values outside 0..1 extrapolate.
 */
using System;
using UnityEngine;

namespace LanteTra.Math
{
	public struct Interpolation
	{

		/// <summary>
		/// Uses the weights (1-t)², 2t(1-t) and t²; at t = 0.5 the result is 0.25·src + 0.5·p +
		/// 0.25·dst.
		/// </summary>
		public static float BezierQuadratic(float src, float p, float dst, float t)
		{
			float tembl = (1 - t);
			return tembl * tembl * src + 2 * t * tembl * p + t * t * dst;
		}

		public static Vector3 BezierQuadratic(Vector3 src, Vector3 p, Vector3 dst, float t)
		{
			float tembl = (1 - t);
			return new Vector3(
				tembl * tembl * src.x + 2 * t * tembl * p.x + t * t * dst.x,
				tembl * tembl * src.y + 2 * t * tembl * p.y + t * t * dst.y,
				tembl * tembl * src.z + 2 * t * tembl * p.z + t * t * dst.z
				);
		}

		public static Vector3 BezierCubic(Vector3 src, Vector3 p1, Vector3 p2, Vector3 dst, float t)
		{
			float tembl = (1 - t);
			return new Vector3(
				tembl * tembl * tembl * src.x + 3 * t * (tembl * tembl) * p1.x + 3 * (t * t) * tembl * p2.x + t * t * t * dst.x,
				tembl * tembl * tembl * src.y + 3 * t * (tembl * tembl) * p1.y + 3 * (t * t) * tembl * p2.y + t * t * t * dst.y,
				tembl * tembl * tembl * src.z + 3 * t * (tembl * tembl) * p1.z + 3 * (t * t) * tembl * p2.z + t * t * t * dst.z
				);
		}

		/// <summary>
		/// Derivative of BezierCubic with respect to t, not normalized; at t = 0 it equals 3·(p1 −
		/// src).
		/// </summary>
		public static Vector3 BezierCubicTangent(Vector3 src, Vector3 p1, Vector3 p2, Vector3 dst, float t)
		{
			float tembl = (1 - t);
			return new Vector3(
				3 * tembl * tembl * (p1.x - src.x) + 6 * tembl * t * (p2.x - p1.x) + 3 * t * t * (dst.x - p2.x),
				3 * tembl * tembl * (p1.y - src.y) + 6 * tembl * t * (p2.y - p1.y) + 3 * t * t * (dst.y - p2.y),
				3 * tembl * tembl * (p1.z - src.z) + 6 * tembl * t * (p2.z - p1.z) + 3 * t * t * (dst.z - p2.z)
				);
		}

		/// <summary>
		/// Hermite curve from 0 at time 0 to 1 at time 1, with t1 as the start slope and t2 as the
		/// end slope. At time 1, h1 = h2 = 0 and h3 = 1, so the result is 1.
		/// </summary>
		public static float HermiteCubicSimple(float t1, float t2, float time)
		{
			float t2_ = time * time;
			float t3_ = t2_ * time;
			float h1_ = t3_ - 2 * t2_ + time;
			float h2_ = t3_ - t2_;
			float h3_ = -2 * t3_ + 3 * t2_;
			return h1_ * t1 + h2_ * t2 + h3_;
		}

		/// <summary>
		/// t runs from 0 to 1 inside the segment, so the keyframe tangents, which are given per
		/// unit of curve time, are scaled by the segment length.
		/// </summary>
		private float HermiteCubic(float t, Keyframe keyframe0, Keyframe keyframe1)
		{
			float changeTime = keyframe1.time - keyframe0.time;
			float m0 = keyframe0.outTangent * changeTime;
			float m1 = keyframe1.inTangent * changeTime;
			float t1 = t * t;
			float t2 = t1 * t;
			float h0 = 2 * t2 - 3 * t1 + 1;
			float h1 = t2 - 2 * t1 + t;
			float h2 = t2 - t1;
			float h3 = -2 * t2 + 3 * t1;
			return h0 * keyframe0.value + h1 * m0 + h2 * m1 + h3 * keyframe1.value;
		}
	}
}
