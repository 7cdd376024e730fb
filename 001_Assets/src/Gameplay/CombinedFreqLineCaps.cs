/*
 * Builds one dynamic mesh of square quads, one per point, each 2×width wide and centred on its
 * point, with an optional MeshCollider sharing that mesh. Quad n owns vertices and UVs 4n..4n+3
 * and triangle entries 6n..6n+5 in CPU-side lists. Add, Remove, Move and UpdateAll only edit those
 * lists; UpdateMeshData sends everything, which is needed when the quad count changes, while
 * ApplyMove sends only positions and UVs.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class CombinedFreqLineCaps : MonoBehaviour
{
	public float width = 1f;
	private Mesh mesh;
	private List<Vector3> vertices;
	private List<Vector2> uvs;
	private List<int> triangles;
	/// <summary>
	/// Starting list capacity counted in quads; the lists still grow past it.
	/// </summary>
	public int capacity = 100;
	private MeshCollider collider;

	private void Awake()
	{
		mesh = new();
		mesh.MarkDynamic();

		collider = GetComponent<MeshCollider>();
		if (collider != null) collider.sharedMesh = mesh;

		GetComponent<MeshFilter>().sharedMesh = mesh;
		vertices = new(capacity * 4);
		uvs = new(capacity * 4);
		triangles = new(capacity * 6);
	}

	private void OnDestroy()
	{
		if (mesh != null) Destroy(mesh);
		vertices.Clear();
		uvs.Clear();
		triangles.Clear();
	}

	/// <summary>
	/// Needs a MeshCollider on the object, since Awake only links one if present.
	/// </summary>
	public void ToggleCollider(bool toggle)
	{
		collider.enabled = toggle;
	}

	public int Add(ref float2 p)
	{
		int vIdx = vertices.Count;
		int tIdx = triangles.Count;

		for (int i = 0; i < 4; i++)
		{
			vertices.Add(new());
			uvs.Add(new());
		}

		for (int q = 0; q < 6; q++)
			triangles.Add(0);

		Vector3 pos = Vector3.zero;
		Vector2 v = Vector2.zero;

		SetupCap(vIdx, tIdx, ref pos, ref v, ref p);

		// The returned index is the number of quads that existed before this call.
		return vIdx / 4;
	}

	public void Remove(int idx)
	{
		int vertexCount = vertices.Count;
		// A middle removal shifts every later quad down one slot, so indices returned by Add for
		// them drop by one and their triangle entries must drop by four. Any idx at or past the
		// last quad trims the final quad instead.
		if (idx + 1 < vertexCount / 4)
		{
			vertices.RemoveRange(idx * 4, 4);
			uvs.RemoveRange(idx * 4, 4);
			triangles.RemoveRange(idx * 6, 6);

			idx *= 6;	// triangle index
			for (int i = triangles.Count - 1; i >= idx; i--)
				triangles[i] -= 4;
		}
		else
		{
			vertices.RemoveRange(vertexCount - 4, 4);
			uvs.RemoveRange(vertexCount - 4, 4);
			triangles.RemoveRange(triangles.Count - 6, 6);
		}
	}

	public Vector3 GetPosition(int idx)
	{
		// Vertices 0 and 2 are opposite corners, so their midpoint is the quad's centre with z 0.
		return math.lerp(vertices[idx * 4], vertices[2 + idx * 4], 0.5f);
	}

	public void Clear()
	{
		if (mesh == null) return;
		vertices.Clear();
		triangles.Clear();
		uvs.Clear();

		mesh.Clear();
	}

	// Only need to call after Clear	
	public void UpdateMeshData()
	{
		mesh.Clear();
		mesh.SetVertices(vertices);
		mesh.SetTriangles(triangles, 0);
		mesh.SetUVs(0, uvs);
		mesh.UploadMeshData(false);
	}

	public void Move(int idx, ref float2 p)
	{
		int vIdx = idx * 4;
		int tIdx = idx * 6;

		Vector3 pos = Vector3.zero;
		Vector2 v = Vector2.zero;
		SetupCap(vIdx, tIdx, ref pos, ref v, ref p);
	}

	public void ApplyMove()
	{
		mesh.SetVertices(vertices);
		mesh.SetUVs(0, uvs);
		mesh.UploadMeshData(false);
	}

	/// <summary>
	/// Rewrites quads 0..list.Count-1 in place, so the lists must already hold that many quads;
	/// triangles are refreshed in the list but not sent to the mesh.
	/// </summary>
	public void UpdateAll(List<float2> list)
	{
		Vector3 pos = Vector3.zero;
		Vector2 v = Vector2.zero;
		float2 p = 0;

		int count = list.Count;
		int tIdx = 0;
		int vIdx = 0;
		for (int n = 0; n < count; n++)
		{
			p.x = list[n].x;
			p.y = list[n].y;

			SetupCap(vIdx, tIdx, ref pos, ref v, ref p);

			vIdx += 4;
			tIdx += 6;
		}

		mesh.SetVertices(vertices);
		mesh.SetUVs(0, uvs);
	}

	private void SetupCap(
		int vIdx, int tIdx,
		ref Vector3 pos, ref Vector2 v,
		ref float2 p)
	{
		// Corners run bottom-left, top-left, top-right, bottom-right with UVs
		// (0,0),(0,1),(1,1),(1,0); triangles 0-1-2 and 2-3-0 cover the square.
		v.x = v.y = 0f;
		uvs[vIdx] = v;
		v.x = 1f; v.y = 1f;
		uvs[vIdx + 2] = v;
		v.x = 0f;
		uvs[vIdx + 1] = v;
		v.y = 0f; v.x = 1f;
		uvs[vIdx + 3] = v;

		pos.z = 0;
		pos.x = p.x - width;
		pos.y = p.y - width;
		vertices[vIdx] = pos;

		pos.x = p.x - width;
		pos.y = p.y + width;
		vertices[vIdx + 1] = pos;

		pos.x = p.x + width;
		pos.y = p.y + width;
		vertices[vIdx + 2] = pos;

		pos.x = p.x + width;
		pos.y = p.y - width;
		vertices[vIdx + 3] = pos;

		triangles[tIdx] = vIdx;
		triangles[tIdx + 1] = vIdx + 1;
		triangles[tIdx + 2] = vIdx + 2;
		triangles[tIdx + 3] = vIdx + 2;
		triangles[tIdx + 4] = vIdx + 3;
		triangles[tIdx + 5] = vIdx;
	}
}
