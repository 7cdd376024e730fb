// Stand-in for Unity.Mathematics (Unity maths package): Random, a small xorshift32 generator kept in a struct.
using System;

namespace Unity.Mathematics
{
	[Serializable]
	public struct Random
	{
		public uint state;

		public Random(uint seed = 0x6E624EB7u)
		{
			state = seed;
			NextState();
		}

		public void InitState(uint seed = 0x6E624EB7u)
		{
			state = seed;
			NextState();
		}

		uint NextState()
		{
			uint t = state;
			state ^= state << 13;
			state ^= state >> 17;
			state ^= state << 5;
			return t;
		}

		public int NextInt() => (int)NextState() ^ int.MinValue;

		// [min, max): scales a 32-bit draw onto the range.
		public int NextInt(int min, int max)
		{
			uint range = (uint)(max - min);
			return (int)(min + (long)(((ulong)NextState() * range) >> 32));
		}

		// [0, 1): the top 23 bits as the mantissa of a float in [1, 2), minus one.
		public float NextFloat() => BitConverter.Int32BitsToSingle(0x3F800000 | (int)(NextState() >> 9)) - 1f;

		public float NextFloat(float min, float max) => NextFloat() * (max - min) + min;
	}
}
