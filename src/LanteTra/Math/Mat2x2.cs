/*
 * 2×2 float matrix stored row by row, with rotation, identity, and multiplication by vectors and
 * by other matrices.
 */
using System;
using UnityEngine;

namespace LanteTra.Math
{
	public struct Matrix2x2
	{
		/// <summary>
		/// The array is a reference, so copies of the struct share the same elements. A
		/// default(Matrix2x2) has a null array, and any member that reads it throws.
		/// </summary>
		public float[] elems;

		public Matrix2x2(float _11, float _12, float _21, float _22)
		{
			elems = new float[4];
			elems[0] = _11;
			elems[1] = _12;
			elems[2] = _21;
			elems[3] = _22;
		}

		/// <summary>
		/// The angle is in radians; Rotation(π/2) maps (1, 0) to about (0, 1).
		/// </summary>
		public static Matrix2x2 Rotation(float angle)
		{
			float sin = Mathf.Sin(angle);
			float cos = Mathf.Cos(angle);
			return new Matrix2x2(cos, -sin, sin, cos);
		}
		/// <summary>
		/// left is the first column and up is the second.
		/// </summary>
		public Vector2 left { get { return new Vector2(elems[0], elems[2]); } }
		public Vector2 up { get { return new Vector2(elems[1], elems[3]); } }


		public static Matrix2x2 Identity()
		{
			return new Matrix2x2(1, 0, 0, 1);
		}

		public static Vector2 operator *(Matrix2x2 A, Vector2 B)
		{
			return new Vector2(
				A.elems[0] * B.x + A.elems[1] * B.y,
				A.elems[2] * B.x + A.elems[3] * B.y
			);
		}
		public static Matrix2x2 operator *(Matrix2x2 A, Matrix2x2 B)
		{
			Matrix2x2 result = new Matrix2x2(
				A.elems[0] * B.elems[0] + A.elems[1] * B.elems[2],
				A.elems[0] * B.elems[1] + A.elems[1] * B.elems[3],
				A.elems[2] * B.elems[0] + A.elems[3] * B.elems[2],
				A.elems[2] * B.elems[1] + A.elems[3] * B.elems[3]
			);
			return result;
		}

		public override string ToString()
		{
			return "{" + elems[0] + "," + elems[1] + "   ," + elems[2] + "," + elems[3] + "}";
		}
	}
}
