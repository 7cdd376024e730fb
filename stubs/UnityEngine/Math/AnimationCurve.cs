// Stand-in for UnityEngine (Unity engine): AnimationCurve, keys joined by cubic Hermite segments, clamped outside the keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		// Keys in time order (as Unity serializes them).
		Keyframe[] m_Curve = Array.Empty<Keyframe>();

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get => (Keyframe[])m_Curve.Clone();
			set
			{
				m_Curve = (Keyframe[])(value ?? Array.Empty<Keyframe>()).Clone();
				Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			Keyframe[] k = m_Curve;
			int n = k.Length;
			if (n == 0) return 0f;
			// Always clamps to the end keys, whereas Unity's Evaluate applies the curve's
			// preWrapMode and postWrapMode here.
			if (time <= k[0].time) return k[0].value;
			if (time >= k[n - 1].time) return k[n - 1].value;
			int i = 1;
			while (k[i].time < time) i++;
			Keyframe k0 = k[i - 1], k1 = k[i];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float dt = k1.time - k0.time;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}
	}
}
