// Stand-in for UnityEngine (Unity engine): Renderer and its kinds, MeshFilter, ReflectionProbe and RenderSettings (plain data; nothing is drawn).
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Never changed in place: clones made by Instantiate may share the array.
		Material[] mats = Array.Empty<Material>();

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get => mats.Length > 0 ? mats[0] : null;
			set => Put(0, value);
		}
		public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }

		// The renderer's own copy of a slot's material, made the first time it is asked for (named "<name> (Instance)" as in Unity).
		public Material material { get => Instance(0); set => sharedMaterial = value; }
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++) Instance(i);
				return sharedMaterials;
			}
			set => sharedMaterials = value;
		}

		void Put(int slot, Material m)
		{
			var copy = new Material[Math.Max(mats.Length, slot + 1)];
			Array.Copy(mats, copy, mats.Length);
			copy[slot] = m;
			mats = copy;
		}

		Material Instance(int slot)
		{
			Material m = slot < mats.Length ? mats[slot] : null;
			if (m != null && m.owner == this) return m;
			m = m == null ? new Material { name = "Default-Material" } : m;
			var inst = new Material(m) { name = m.name + " (Instance)", owner = this };
			Put(slot, inst);
			return inst;
		}

		// World-space box of what the renderer shows: the text of a TextMesh or the mesh of the MeshFilter, through the transform.
		public Bounds bounds
		{
			get
			{
				Bounds local;
				TextMesh text = GetComponent<TextMesh>();
				Mesh mesh = text == null ? GetComponent<MeshFilter>()?.sharedMesh : null;
				if (text != null) local = text.LocalBounds();
				else if (mesh != null) local = mesh.bounds;
				else return new Bounds(transform.position, Vector3.zero);
				Vector3 c = local.center, e = local.extents;
				Vector3 first = transform.TransformPoint(c - e);
				var world = new Bounds(first, Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		// The filter's own copy of its mesh, made on first use; a filter without a mesh gets a new empty one (as Unity documents).
		public Mesh mesh
		{
			get
			{
				Mesh m = sharedMesh;
				if (m != null && m.owner == this) return m;
				m = m == null ? new Mesh() : m.Copy();
				m.owner = this;
				sharedMesh = m;
				return m;
			}
			set
			{
				sharedMesh = value;
				if (value != null) value.owner = this;
			}
		}
	}

	public class ReflectionProbe : Behaviour
	{
		int lastRender;

		// Nothing is rendered; returns the id of the render request as Unity does.
		public int RenderProbe() => RenderProbe(null);
		public int RenderProbe(RenderTexture targetTexture) => ++lastRender;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}
}
