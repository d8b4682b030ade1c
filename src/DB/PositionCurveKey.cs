/*
 * Holds one keyframe of a position curve: its point, Bezier handles, easing weights and flags. It
 * also holds a packed 20-entry table that maps even progress along a smooth segment to a Bezier
 * parameter. The table is filled by PositionCurve.CalcLinearKoefs through SetLeniarData and read
 * by GetRealProgress during sampling, while the tangent helpers align the handles. Keys are
 * written to and read from JSON, where time is not stored and is derived from index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using LanteTra.Math;
using LanteTra.Common;

namespace DB
{
	public struct PositionCurveKey
	{
		public Vector3 position;
		public Vector3 handleIn;
		public Vector3 handleOut;
		public string eventLabel;
		public bool smooth;
		public bool relative;
		public int index;
		public float time;
		public float hermitIn;
		public float hermitOut;
		/// <summary>
		/// Four 64-bit words holding five 12-bit slots each, 20 slots in all; 60 bits of each word
		/// are used.
		/// </summary>
		public ulong linearData_0, linearData_1, linearData_2, linearData_3;

		public void SetLeniarData(int index, uint value)
		{
			// Slots are numbered 1 to 20; slot 0 stands for progress 0 and is not stored. For
			// example, slot 7 becomes position 6, which is word 1, bits 12 to 23.
			if(index == 0) return;

			index--;
			int n = index / 5;
			int s = index % 5;

			ulong x = n == 0 ? linearData_0 : n == 1 ? linearData_1 : n == 2 ? linearData_2 : linearData_3;
			ulong mask = 0xFFFUL << s*12;

			x &= ~mask;//Clear bits
			x |= (ulong)value << s*12;
			switch(n)
			{
				case 0: linearData_0 = x; break;
				case 1: linearData_1 = x; break;
				case 2: linearData_2 = x; break;
				case 3: linearData_3 = x; break;
			}
		}
		private float GetLenearData(int index)
		{
			// Takes position 0 to 19 and returns the stored value divided by 4096.
			int n = index / 5;
			int s = index % 5;
			ulong x = n == 0 ? linearData_0 : n == 1 ? linearData_1 : n == 2 ? linearData_2 : linearData_3;

			return (float)((x >> s*12) & 0xFFF)/4096;
		}


		public float GetRealProgress(float linearProgress)
		{
			// Interpolates in a 22-point table: point 0 is 0, points 1 to 20 are the stored slots,
			// and point 21 is 1. For progress 0.5, i is 10.5, so the result lies midway between
			// slots 10 and 11. Progress of 1 or more returns 1.
			float i = linearProgress * 21f;
			int a = (int)i;
			if(a >= 21) return 1f;
			float l = a > 0 ? GetLenearData(a-1) : 0;
			float r = a < 20 ? GetLenearData(a) : 1;

			return l +(r - l) * (i-a);
		}

		public static PositionCurveKey Create(Vector3 pos, int index)
		{
			return new PositionCurveKey 
			{
				position = pos,
				hermitIn = 1,
				hermitOut = 1,
				index = index,
				time = index/30f
			};
		}

		public void SmoothOut()
		{
			// Points handleOut opposite handleIn while keeping handleOut's length; SmoothIn does
			// the reverse. A zero handle normalizes to a zero vector and so zeroes the other
			// handle.
			Vector3 n = handleIn.normalized;
			handleOut = -n * handleOut.magnitude;
		}
		public void SmoothIn()
		{
			Vector3 n = handleOut.normalized;
			handleIn = -n * handleIn.magnitude;
		}
		public void SmoothTangents()
		{
			// Uses the direction from handleIn to handleOut as the shared tangent, keeping both
			// lengths.
			Vector3 n = (handleOut - handleIn).normalized;
			handleOut = n * handleOut.magnitude;
			handleIn = -n * handleIn.magnitude;
		}

		public void ToJSON(System.Text.StringBuilder stream)
		{
			stream.Append("{");
				// Vectors are written as x:y:z strings in invariant culture. eventLabel, time and
				// the packed table are not written.
				stream.Append("\"pos\":\"").Append(position.x.ToString(CultureInfo.InvariantCulture)).Append(":").Append(position.y.ToString(CultureInfo.InvariantCulture)).Append(":").Append(position.z.ToString(CultureInfo.InvariantCulture)).Append('"');
				stream.Append(",\"out\":\"").Append(handleOut.x.ToString(CultureInfo.InvariantCulture)).Append(":").Append(handleOut.y.ToString(CultureInfo.InvariantCulture)).Append(":").Append(handleOut.z.ToString(CultureInfo.InvariantCulture)).Append('"');
				stream.Append(",\"in\":\"").Append(handleIn.x.ToString(CultureInfo.InvariantCulture)).Append(":").Append(handleIn.y.ToString(CultureInfo.InvariantCulture)).Append(":").Append(handleIn.z.ToString(CultureInfo.InvariantCulture)).Append('"');
				stream.Append(",\"hIn\":").Append(hermitIn.ToString(CultureInfo.InvariantCulture));
				stream.Append(",\"hOut\":").Append(hermitOut.ToString(CultureInfo.InvariantCulture));
				stream.Append(",\"i\":").Append(index);
				stream.Append(",\"s\":").Append(smooth?1:0);
				stream.Append(",\"r\":").Append(relative?1:0);
			stream.Append("}");
		}

		public static PositionCurveKey ParseJSON(Dictionary<string, object> root)
		{
			var A = new PositionCurveKey();
			// Missing easing weights default to 0, unlike Create, which uses 1.
			A.hermitIn = root.GetFloat("hIn", 0f);
			A.hermitOut = root.GetFloat("hOut", 0f);
			A.index = root.GetInt("i", 0);

			string[] s = null;
			s = root.GetString("pos", "0:0:0").Split(':');
			// Each vector string must hold three colon-separated numbers; fewer parts or a bad
			// number throws.
			A.position = new Vector3(float.Parse(s[0], CultureInfo.InvariantCulture),float.Parse(s[1], CultureInfo.InvariantCulture),float.Parse(s[2], CultureInfo.InvariantCulture));
			s = root.GetString("out", "0:0:0").Split(':');
			A.handleOut = new Vector3(float.Parse(s[0], CultureInfo.InvariantCulture),float.Parse(s[1], CultureInfo.InvariantCulture),float.Parse(s[2], CultureInfo.InvariantCulture));
			s = root.GetString("in", "0:0:0").Split(':');
			A.handleIn = new Vector3(float.Parse(s[0], CultureInfo.InvariantCulture),float.Parse(s[1], CultureInfo.InvariantCulture),float.Parse(s[2], CultureInfo.InvariantCulture));

			A.smooth = root.GetInt("s", 0) != 0;
			A.relative = root.GetInt("r", 0) != 0;

			return A;
		}
	}
}
