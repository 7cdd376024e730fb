// Stand-in for UnityEngine (Unity engine): Physics queries, RaycastHit and LayerMask. There is no physics simulation: a ray cast
// tests the ray against the world bounds of the active, enabled colliders on the mask's layers (exact for unrotated box colliders)
// and reports the nearest hit.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public int triangleIndex;
		public Collider collider;
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool autoSyncTransforms = false;

		public static void SyncTransforms() { }

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(origin, direction, out _, maxDistance, layerMask);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			direction = direction.normalized;
			if (direction == Vector3.zero) return false;
			Ray ray = new Ray(origin, direction);
			float best = float.PositiveInfinity;
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.destroyed || go.isAsset || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					if (!(c is Collider col) || col.destroyed || !col.enabled) continue;
					Bounds b = col.bounds;
					if (b.Contains(origin)) continue;	// as in Unity, a ray does not detect a collider it starts inside
					if (!IntersectRay(b, ray, out float d) || d > maxDistance || d >= best) continue;
					best = d;
					Vector3 p = ray.GetPoint(d);
					hitInfo = new RaycastHit { point = p, distance = d, collider = col, normal = FaceNormal(b, p) };
				}
			}
			return hitInfo.collider != null;
		}

		// Slab test of a ray against an axis-aligned box; distance 0 when the origin is inside.
		static bool IntersectRay(Bounds b, Ray ray, out float distance)
		{
			float tMin = 0f, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < lo || o > hi) { distance = 0f; return false; }
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) (t1, t2) = (t2, t1);
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax) { distance = 0f; return false; }
			}
			distance = tMin;
			return true;
		}

		static Vector3 FaceNormal(Bounds b, Vector3 p)
		{
			Vector3 n = Vector3.zero;
			float bestGap = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
				foreach ((float face, float sign) in new[] { (b.min[i], -1f), (b.max[i], 1f) })
				{
					float gap = Mathf.Abs(p[i] - face);
					if (gap < bestGap) { bestGap = gap; n = Vector3.zero; n[i] = sign; }
				}
			return n;
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
	}

	[Serializable]
	public struct LayerMask
	{
		// Unity's built-in layers, then the game's own layers (named in its scripts; their numbers come from project settings not part of the scripts,
		// except EnergyShield: EnergyShield.Awake puts shields on layer 17).
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"MUI", "UIEditor", "Ground", "Hull", "", "Hangar", "Sky", "Stars", "Cubemap", "EnergyShield" };

		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };

		public static int NameToLayer(string layerName) => layerName == "" ? -1 : Array.IndexOf(names, layerName);

		public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
