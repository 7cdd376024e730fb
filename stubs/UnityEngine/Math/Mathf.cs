// Stand-in for UnityEngine (Unity engine): Mathf, float maths with Unity's semantics.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 57.29578f;
		/// <summary>
		/// This stub always uses the smallest denormal float, whereas Unity uses the smallest
		/// normal float on platforms where flush-to-zero is enabled.
		/// </summary>
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Atan(float f) => (float)Math.Atan(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Log10(float f) => (float)Math.Log10(f);

		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int value) => Math.Abs(value);

		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;

		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;

		public static float Sign(float f) => f >= 0f ? 1f : -1f;

		// Unity rounds half to even (banker's rounding), as System.Math.Round does by default.
		public static float Round(float f) => (float)Math.Round(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);

		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;

		public static float LerpAngle(float a, float b, float t)
		{
			float d = Repeat(b - a, 360f);
			if (d > 180f) d -= 360f;
			return a + d * Clamp01(t);
		}

		public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);

		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			if (d > 180f) d -= 360f;
			return d;
		}

		// Critically damped spring towards the nearest equivalent of target (exp(-w dt) by its Taylor approximation,
		// step limited to maxSpeed * smoothTime, never passing the target), as Unity documents SmoothDamp.
		public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			float goal = current + DeltaAngle(current, target);
			smoothTime = Math.Max(0.0001f, smoothTime);
			float w = 2f / smoothTime;
			float wt = w * deltaTime;
			float decay = 1f / (1f + wt + 0.48f * wt * wt + 0.235f * wt * wt * wt);
			float limit = maxSpeed * smoothTime;
			float offset = Clamp(current - goal, -limit, limit);
			float springGoal = current - offset;
			float drive = (currentVelocity + w * offset) * deltaTime;
			currentVelocity = (currentVelocity - w * drive) * decay;
			float result = springGoal + (offset + drive) * decay;
			bool movingUp = goal > current;
			if (movingUp ? result > goal : result < goal)
			{
				currentVelocity = 0f;
				return goal;
			}
			return result;
		}
	}
}
