using System;
using System.Collections.Generic;
using UnityEngine;

// Marks an enum, or a class whose nested enums share one atlas, whose values have icons in a square atlas
// (material ICONS/<name>): the values, enum by enum in declaration order, fill the cells row by row from the
// top left. An enum without the mark has an atlas of its own.
[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Class)]
public class IconAtlas : Attribute
{
	private class Atlas
	{
		public Material material;
		public readonly Dictionary<Enum, int> cells = new Dictionary<Enum, int>();
		public int columns;
	}

	private static readonly Dictionary<Type, Atlas> atlases = new Dictionary<Type, Atlas>();
	private static readonly Dictionary<Enum, Mesh> meshes = new Dictionary<Enum, Mesh>();

	public static Mesh GetMesh(Enum icon)
	{
		return GetMesh(icon, out _);
	}

	public static Mesh GetMesh(Enum icon, out Material material)
	{
		Atlas atlas = GetAtlas(icon.GetType());
		material = atlas.material;
		if (!meshes.TryGetValue(icon, out Mesh mesh))
		{
			atlas.cells.TryGetValue(icon, out int cell);
			mesh = CreateQuad(cell, atlas.columns);
			meshes.Add(icon, mesh);
		}
		return mesh;
	}

	private static Atlas GetAtlas(Type enumType)
	{
		Type owner = enumType;
		while (owner != null && !IsDefined(owner, typeof(IconAtlas)))
			owner = owner.DeclaringType;
		if (owner == null)
			owner = enumType;

		if (atlases.TryGetValue(owner, out Atlas atlas))
			return atlas;

		atlas = new Atlas();
		foreach (Type e in owner.IsEnum ? new[] { owner } : owner.GetNestedTypes())
		{
			if (!e.IsEnum)
				continue;
			foreach (Enum value in Enum.GetValues(e))
				atlas.cells.TryAdd(value, atlas.cells.Count);
		}
		atlas.columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(atlas.cells.Count)));
		string name = owner.DeclaringType != null ? owner.DeclaringType.Name + "_" + owner.Name : owner.Name;
		atlas.material = Resources.Load<Material>("ICONS/" + name);
		atlases.Add(owner, atlas);
		return atlas;
	}

	// A unit quad facing -z whose UVs cover one cell of the atlas.
	private static Mesh CreateQuad(int cell, int columns)
	{
		float size = 1f / columns;
		float u = (cell % columns) * size;
		float v = 1f - (cell / columns + 1) * size;
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
		mesh.uv = new[] { new Vector2(u, v), new Vector2(u + size, v), new Vector2(u, v + size), new Vector2(u + size, v + size) };
		mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
		mesh.RecalculateBounds();
		return mesh;
	}
}
