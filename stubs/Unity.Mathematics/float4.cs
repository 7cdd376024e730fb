// Stand-in for Unity.Mathematics (Unity maths package): float4.
using System;

namespace Unity.Mathematics
{
	[Serializable]
	public struct float4 : IEquatable<float4>
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static implicit operator float4(UnityEngine.Vector4 v) => new float4(v.x, v.y, v.z, v.w);
		public static implicit operator UnityEngine.Vector4(float4 v) => new UnityEngine.Vector4(v.x, v.y, v.z, v.w);

		public bool Equals(float4 o) => x == o.x && y == o.y && z == o.z && w == o.w;
		public override bool Equals(object o) => o is float4 v && Equals(v);
		/// <summary>
		/// HashCode.Combine is seeded per process, unlike Unity's deterministic math.hash.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => FormattableString.Invariant($"float4({x}f, {y}f, {z}f, {w}f)");
	}
}
