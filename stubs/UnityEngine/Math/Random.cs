// Stand-in for the Unity engine: Random, one seeded generator (xorshift128) shared by the game.
using System;

namespace UnityEngine
{
	public static class Random
	{
		// the generator's whole state, to save and put back
		public struct State
		{
			internal uint s0;
			internal uint s1;
			internal uint s2;
			internal uint s3;
		}

		static State current = Seeded(Environment.TickCount);

		public static State state
		{
			get { return current; }
			set { current = value; }
		}

		public static void InitState(int seed)
		{
			current = Seeded(seed);
		}

		// the four words from the seed, each well mixed so that near seeds give unlike runs
		static State Seeded(int seed)
		{
			State s = new State();
			s.s0 = Mix((uint)seed);
			s.s1 = Mix((uint)seed + 0x9E3779B9u);
			s.s2 = Mix((uint)seed + 0x3C6EF372u);
			s.s3 = Mix((uint)seed + 0xDAA66D2Bu);
			if ((s.s0 | s.s1 | s.s2 | s.s3) == 0) s.s3 = 1u;
			return s;
		}

		static uint Mix(uint h)
		{
			h ^= h >> 16;
			h *= 0x85EBCA6Bu;
			h ^= h >> 13;
			h *= 0xC2B2AE35u;
			h ^= h >> 16;
			return h;
		}

		static uint NextUInt()
		{
			uint t = current.s0 ^ (current.s0 << 11);
			current.s0 = current.s1;
			current.s1 = current.s2;
			current.s2 = current.s3;
			current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
			return current.s3;
		}

		// 0 to 1, both included
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFF) / (float)0x7FFFFF; }
		}

		// min to max, both included
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded; min when they are equal
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			long span = (long)max - min;
			long step = (long)(NextUInt() % (ulong)Math.Abs(span));
			return (int)(span > 0 ? min + step : min - step);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (Vector2.Dot(p, p) <= 1f) return p;
				}
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (Vector3.Dot(p, p) <= 1f) return p;
				}
			}
		}

		// a rotation spread evenly over all rotations
		public static Quaternion rotationUniform
		{
			get
			{
				double u1 = value;
				double u2 = value * 2 * Math.PI;
				double u3 = value * 2 * Math.PI;
				double a = Math.Sqrt(1 - u1);
				double b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
