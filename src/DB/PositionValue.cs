/*
 * Computes one sampled point and unit direction on a segment between two keys. It follows either a
 * cubic Bezier reparameterized by the first key's table or the straight line between the keys.
 */
using UnityEngine;
using LanteTra.Math;
using LanteTra.Common;

namespace DB
{
	public struct PositionValue
	{
		public Vector3 position;
		public Vector3 direction;

		public static PositionValue GetHermit(PositionCurveKey a, PositionCurveKey b, float t, out float hermit)
		{
			var O = new PositionValue();
			// Eases t with the first key's outgoing weight and the second key's incoming weight.
			// For smooth segments, the out value is the Bezier parameter after table mapping.
			hermit = Interpolation.HermiteCubicSimple(a.hermitOut, b.hermitIn, t);
			if(a.smooth)
			{
				hermit = a.GetRealProgress(hermit);
				O.position = Interpolation.BezierCubic(a.position, a.position + a.handleOut, b.position + b.handleIn, b.position, hermit);
				O.direction = Interpolation.BezierCubicTangent(a.position, a.position + a.handleOut, b.position + b.handleIn, b.position, hermit).normalized;
			}
			else
			{
				O.position = Vector3.Lerp(a.position, b.position, hermit);
				O.direction = (b.position - a.position).normalized;
			}
			// Coincident points give a zero direction, which is replaced by forward.
			if(O.direction.x == 0 && O.direction.y == 0 && O.direction.z == 0) O.direction = Vector3.forward;

			return O;
		}
		public static PositionValue GetLinear(PositionCurveKey a, PositionCurveKey b, float t)
		{
			// Same as GetHermit, but with no easing and no forward fallback.
			var O = new PositionValue();
			if(a.smooth)
			{
				t = a.GetRealProgress(t);

				O.position = Interpolation.BezierCubic(a.position, a.position + a.handleOut, b.position + b.handleIn, b.position, t);
				O.direction = Interpolation.BezierCubicTangent(a.position, a.position + a.handleOut, b.position + b.handleIn, b.position, t).normalized;
			}
			else
			{
				O.position = Vector3.Lerp(a.position, b.position, t);
				O.direction = (b.position - a.position).normalized;
			}

			return O;
		}
	}
}
