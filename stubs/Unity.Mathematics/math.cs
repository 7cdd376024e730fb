// Stand-in for Unity.Mathematics (Unity maths package): the math function library (element-wise on vectors).
#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case.
using System;

namespace Unity.Mathematics
{
	public static class math
	{
		public static int min(int a, int b) => a < b ? a : b;
		public static float min(float a, float b) => a < b ? a : b;
		public static int max(int a, int b) => a > b ? a : b;
		public static float max(float a, float b) => a > b ? a : b;
		/// <summary>
		/// Math.Abs throws OverflowException for int.MinValue, whereas Unity's math.abs, computed
		/// as max(-x, x), returns int.MinValue unchanged.
		/// </summary>
		public static int abs(int x) => Math.Abs(x);
		public static float abs(float x) => Math.Abs(x);
		public static int clamp(int x, int a, int b) => max(a, min(b, x));
		public static float clamp(float x, float a, float b) => max(a, min(b, x));
		public static float saturate(float x) => clamp(x, 0f, 1f);

		public static float lerp(float x, float y, float s) => x + s * (y - x);
		public static float2 lerp(float2 x, float2 y, float s) => x + s * (y - x);
		public static float3 lerp(float3 x, float3 y, float s) => x + s * (y - x);
		public static float unlerp(float a, float b, float x) => (x - a) / (b - a);

		public static float sqrt(float x) => MathF.Sqrt(x);
		public static float rsqrt(float x) => 1f / MathF.Sqrt(x);
		public static float pow(float x, float y) => MathF.Pow(x, y);
		public static float exp(float x) => MathF.Exp(x);
		public static float log10(float x) => MathF.Log10(x);
		public static float round(float x) => MathF.Round(x);
		public static float frac(float x) => x - MathF.Floor(x);
		public static float sign(float x) => x > 0f ? 1f : x < 0f ? -1f : 0f;
		public static float atan2(float y, float x) => MathF.Atan2(y, x);
		public static float degrees(float x) => x * 57.29578f;
		public static float radians(float x) => x * 0.0174532924f;

		public static void sincos(float x, out float s, out float c)
		{
			s = MathF.Sin(x);
			c = MathF.Cos(x);
		}

		public static float dot(float2 x, float2 y) => x.x * y.x + x.y * y.y;
		public static float dot(float3 x, float3 y) => x.x * y.x + x.y * y.y + x.z * y.z;
		public static float length(float2 x) => sqrt(dot(x, x));
		public static float2 normalize(float2 x) => rsqrt(dot(x, x)) * x;
		public static float distance(float x, float y) => abs(y - x);
		public static float distance(float2 x, float2 y) => length(y - x);
		public static float distancesq(float2 x, float2 y) => dot(y - x, y - x);
	}
}
