// Stand-in for UnityEngine (Unity engine): Random, a global xorshift128 generator (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			internal uint s0, s1, s2, s3;
		}

		static State s;

		static Random() { InitState(Environment.TickCount); }

		public static State state { get => s; set => s = value; }

		public static void InitState(int seed)
		{
			s.s0 = (uint)seed;
			s.s1 = s.s0 * 1812433253u + 1u;
			s.s2 = s.s1 * 1812433253u + 1u;
			s.s3 = s.s2 * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s.s0 ^ (s.s0 << 11);
			s.s0 = s.s1;
			s.s1 = s.s2;
			s.s2 = s.s3;
			s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
			return s.s3;
		}

		public static float value => (Next() & 0x7FFFFFu) / 8388607f;

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive) return minInclusive;
			if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(Next() % (uint)((long)maxExclusive - minInclusive)));
			return (int)(minInclusive - (long)(Next() % (uint)((long)minInclusive - maxExclusive)));
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float a = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}

		public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);
	}
}
