// Stand-in for Unity.Mathematics (Unity maths package): int2.
using System;

namespace Unity.Mathematics
{
	[Serializable]
	public struct int2 : IEquatable<int2>
	{
		public int x;
		public int y;

		public int2(int x, int y) { this.x = x; this.y = y; }

		public bool Equals(int2 o) => x == o.x && y == o.y;
		public override bool Equals(object o) => o is int2 v && Equals(v);
		/// <summary>
		/// Hashes vary per run, unlike Unity's math.hash.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => $"int2({x}, {y})";
	}
}
