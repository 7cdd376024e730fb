/*
 * Collects each enabled, rendered MeshFilter with a mesh under this object, up to
 * maxObjectsToMerge and skipping excluded ones. It groups them by shared material and combines
 * each group into one single-sub-mesh part whose vertex colours come from the source materials.
 * The parts are then combined as separate sub-meshes into a new mesh on this object, with
 * materials in group order, and the source renderers are switched off. With nothing to merge,
 * nothing changes.
 */
using System.Collections.Generic;
using UnityEngine;

/** Merges the meshes of this object and its children into this object's MeshFilter, one sub-mesh per material
 * (or one material for all); objects under a NoMergeMesh are left alone. */
public class MergeMesh : MonoBehaviour
{
	public bool mergeToOneMaterial;

	public int maxObjectsToMerge = 100;

	public bool mergeOnStart = true;

	public bool vertexColors = true;	// bake each source's material colour into the vertex colours

	public void Start()
	{
		if (mergeOnStart)
		{
			MergeMeshNow();
		}
	}

	/// <summary>
	/// Checks t and its parents up to this object; a NoMergeMesh above this object does not count.
	/// </summary>
	private bool IsExcluded(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			if (t.GetComponent<NoMergeMesh>() != null)
			{
				return true;
			}
			if (t == transform)
			{
				break;
			}
		}
		return false;
	}

	public void MergeMeshNow()
	{
		List<Material> materials = new List<Material>();
		List<List<MeshFilter>> groups = new List<List<MeshFilter>>();
		int merged = 0;
		foreach (MeshFilter mf in GetComponentsInChildren<MeshFilter>())
		{
			Renderer r = mf.GetComponent<Renderer>();
			if (merged >= maxObjectsToMerge || mf.sharedMesh == null || r == null || !r.enabled || IsExcluded(mf.transform))
			{
				continue;
			}
			int idx = mergeToOneMaterial ? 0 : materials.IndexOf(r.sharedMaterial);
			// The Count check lets the first source open group 0 when all share one material,
			// using its own material.
			if (idx < 0 || materials.Count == 0)
			{
				idx = materials.Count;
				materials.Add(r.sharedMaterial);
				groups.Add(new List<MeshFilter>());
			}
			groups[idx].Add(mf);
			merged++;
		}
		if (merged == 0)
		{
			return;
		}
		Matrix4x4 toLocal = transform.localToWorldMatrix.inverse;
		CombineInstance[] parts = new CombineInstance[groups.Count];
		for (int g = 0; g < groups.Count; g++)
		{
			CombineInstance[] ci = new CombineInstance[groups[g].Count];
			List<Color> colors = new List<Color>();
			for (int i = 0; i < ci.Length; i++)
			{
				MeshFilter mf = groups[g][i];
				ci[i].mesh = mf.sharedMesh;
				ci[i].transform = toLocal * mf.transform.localToWorldMatrix;
				Material m = mf.GetComponent<Renderer>().sharedMaterial;
				Color c = m != null ? m.color : Color.white;
				// One colour per source vertex, in the order CombineMeshes appends them.
				for (int v = mf.sharedMesh.vertexCount; v > 0; v--)
				{
					colors.Add(c);
				}
				mf.GetComponent<Renderer>().enabled = false;
			}
			Mesh part = new Mesh();
			part.CombineMeshes(ci, true, true);
			if (vertexColors)
			{
				part.SetColors(colors);
			}
			parts[g].mesh = part;
			parts[g].transform = Matrix4x4.identity;
		}
		Mesh mesh = new Mesh();
		mesh.name = gameObject.name + " merged";
		// Keeping sub-meshes apart makes sub-mesh g match materials[g] below.
		mesh.CombineMeshes(parts, false, false);
		MeshFilter own = GetComponent<MeshFilter>();
		if (own == null)
		{
			own = gameObject.AddComponent<MeshFilter>();
		}
		own.mesh = mesh;
		MeshRenderer mr = GetComponent<MeshRenderer>();
		if (mr == null)
		{
			mr = gameObject.AddComponent<MeshRenderer>();
		}
		mr.sharedMaterials = materials.ToArray();
		mr.enabled = true;
	}
}
