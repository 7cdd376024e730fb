// Stand-in for UnityEngine (Unity engine): Transform, the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		internal Transform() { }

		public bool hasChanged { get; set; }
		public Vector3 localPosition { get => localPos; set { localPos = value; hasChanged = true; } }
		public Quaternion localRotation { get => localRot; set { localRot = value; hasChanged = true; } }
		public Vector3 localScale { get => localScl; set { localScl = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentTransform == null ? localRot : parentTransform.rotation * localRot;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// This stub multiplies the parent's lossy scale by the local scale axis by axis and
		/// ignores rotation, whereas Unity derives lossyScale from the world matrix, so a rotated
		/// parent with non-uniform scale gives a different value there.
		/// </summary>
		public Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? v : parentTransform.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			var v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition)
		{
			var dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			var q = Quaternion.Euler(xAngle, yAngle, zAngle);
			if (relativeTo == Space.Self) localRotation = localRot * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 eulers) => localRotation = localRot * Quaternion.Euler(eulers);

		// Moves along the object's own axes (Space.Self).
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Translate(Vector3 translation) => position += rotation * translation;

		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				if (p != null)
				{
					var ps = p.lossyScale;
					localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
				}
				else localScale = ws;
			}
			hasChanged = true;
			if (wasActive != gameObject.activeInHierarchy) gameObject.ActivationChanged(!wasActive);
		}

		public int childCount => children.Count;
		/// <summary>
		/// An out-of-range index here throws the list's ArgumentOutOfRangeException, where Unity
		/// throws a UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) => children[index];
		public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.parentTransform) if (t == p) return true;
			return false;
		}

		// Child by name or "a/b" path, inactive children included.
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		/// <summary>
		/// This stub enumerates a snapshot of the children, so adding or removing children during a
		/// foreach does not change the loop, unlike Unity's enumerator, which reads the live child
		/// list by index.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
