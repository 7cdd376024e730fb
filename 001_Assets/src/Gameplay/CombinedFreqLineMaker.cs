/*
 * Keeps one dynamic mesh of straight line segments, each a quad of width 2×width between two
 * endpoints, with per-vertex colours and an optional MeshCollider sharing the mesh. Segment n owns
 * vertices, UVs and colours 4n..4n+3 and triangle entries 6n..6n+5. AddLine, RemoveLine, MoveLine,
 * SetLineColor and UpdateAll only change the lists; UpdateMeshData rebuilds the mesh after the
 * segment count changes, ApplyMove uploads positions and UVs, and ApplyColor sets colours.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class CombinedFreqLineMaker : MonoBehaviour
{
	public float width = 1f;
	private Mesh mesh;
	private MeshCollider collider;
	private List<Vector3> vertices;
	private List<Vector2> uvs;
	private List<Color> colors;
	private List<int> triangles;
	public int capacity = 100;

	private void Awake()
	{
		mesh = new();
		mesh.MarkDynamic();
		GetComponent<MeshFilter>().sharedMesh = mesh;

		collider = GetComponent<MeshCollider>();
		if (collider != null) collider.sharedMesh = mesh;

		vertices = new(capacity * 4);
		uvs = new(capacity * 4);
		colors = new(capacity * 4);
		triangles = new(capacity * 6);
	}

	private void OnDestroy()
	{
		if (mesh != null) Destroy(mesh);
		vertices.Clear();
		uvs.Clear();
		colors.Clear();
		triangles.Clear();
	}

	public int AddLine(ref float2 p, ref float2 q)
	{
		int vIdx = vertices.Count;
		int tIdx = triangles.Count;

		int i;
		for (i = 0; i < 4; i++)
		{
			vertices.Add(new());
			uvs.Add(new());
			colors.Add(new());
		}

		for (i = 0; i < 6; i++)
			triangles.Add(0);

		Vector3 pos = Vector3.zero;
		Vector2 v = Vector2.zero;
		float2 pp = 0;
		float2 dir = 0;

		SetupLine(vIdx, tIdx, ref pos, ref v, ref pp, ref dir, ref p, ref q);
		// New segments start white; SetLineColor changes all four vertices together, so
		// GetLineColor can read just the first.
		colors[vIdx] = colors[vIdx + 1] = colors[vIdx + 2] = colors[vIdx + 3] = Color.white;

		return vIdx / 4;
	}

	public void RemoveLine(int idx)
	{
		int vertexCount = vertices.Count;
		// A middle removal moves later segments down one index and lowers their triangle entries
		// by four to follow the shifted vertices; any idx at or past the last segment trims the
		// final one.
		if (idx + 1 < vertexCount / 4)
		{
			vertices.RemoveRange(idx * 4, 4);
			uvs.RemoveRange(idx * 4, 4);
			colors.RemoveRange(idx * 4, 4);
			triangles.RemoveRange(idx * 6, 6);

			idx *= 6;	// triangle index
			for (int i = triangles.Count - 1; i >= idx; i--)
				triangles[i] -= 4;
		}
		else
		{
			vertices.RemoveRange(vertexCount - 4, 4);
			uvs.RemoveRange(vertexCount - 4, 4);
			colors.RemoveRange(vertexCount - 4, 4);
			triangles.RemoveRange(triangles.Count - 6, 6);
		}
	}

	public void Clear()
	{
		if (mesh == null) return;
		vertices.Clear();
		triangles.Clear();
		uvs.Clear();
		colors.Clear();

		mesh.Clear();
	}

	public void UpdateMeshData()
	{
		mesh.Clear();
		mesh.SetVertices(vertices);
		mesh.SetTriangles(triangles, 0);
		mesh.SetUVs(0, uvs);
		mesh.SetColors(colors);
		mesh.UploadMeshData(false);
	}

	public void SetLineColor(int idx, Color clr)
	{
		int vIdx = idx * 4;
		colors[vIdx] = colors[vIdx + 1] = colors[vIdx + 2] = colors[vIdx + 3] = clr;
	}

	public Color GetLineColor(int idx)
	{
		int vIdx = idx * 4;
		return colors[vIdx];
	}

	/// <summary>
	/// Only assigns the colour list to the mesh, with no UploadMeshData call here.
	/// </summary>
	public void ApplyColor()
	{
		mesh.SetColors(colors);
	}

	public void MoveLine(int idx, ref float2 p, ref float2 q)
	{
		int vIdx = idx * 4;
		int tIdx = idx * 6;

		Vector3 pos = Vector3.zero;
		Vector2 v = Vector2.zero;
		float2 pp = 0;
		float2 dir = 0;
		SetupLine(vIdx, tIdx, ref pos, ref v, ref pp, ref dir, ref p, ref q);
	}

	public void ApplyMove()
	{
		mesh.SetVertices(vertices);
		mesh.SetUVs(0, uvs);
		mesh.UploadMeshData(false);
	}

	public void ToggleCollider(bool toggle)
	{
		collider.enabled = toggle;
	}

	/// <summary>
	/// Reads the list as endpoint pairs, segment k from entries 2k and 2k+1, rewriting existing
	/// slots in place; the lists must already hold that many segments.
	/// </summary>
	public void UpdateAll(List<float2> list)
	{
		Vector3 pos = Vector3.zero;
		Vector2 v = Vector2.zero;
		float2 pp = 0;
		float2 dir = 0, p = 0, q = 0;

		int count = list.Count;
		int tIdx = 0;
		int vIdx = 0;
		for (int n = 0; n < count; n += 2)      // starts always on index 0
		{
			p.x = list[n].x;
			p.y = list[n].y;
			q.x = list[n + 1].x;
			q.y = list[n + 1].y;

			SetupLine(vIdx, tIdx, ref pos, ref v, ref pp, ref dir, ref p, ref q);

			vIdx += 4;
			tIdx += 6;
		}
		mesh.SetVertices(vertices);
		mesh.SetUVs(0, uvs);
	}

	private void SetupLine(
		int vIdx, int tIdx,
		ref Vector3 pos, ref Vector2 v,
		ref float2 pp, ref float2 dir,
		ref float2 p, ref float2 q)
	{
		// calc vector from p to q
		dir.x = p.x - q.x;
		dir.y = p.y - q.y;

		// pos.z is reused as scratch: first the inverse length, which normalises dir, then the U
		// extent.
		pos.z = math.rsqrt(dir.x * dir.x + dir.y * dir.y);	// inverse length
		dir.x *= pos.z;
		dir.y *= pos.z;


		// calc pp 
		pp.x = dir.y;
		pp.y = -dir.x;

		// calc u	
		pos.z = 0.5f * (1f / width) * (1f / pos.z);

		v.x = v.y = 0f;
		uvs[vIdx] = v;
		v.x = pos.z; v.y = 1f;
		uvs[vIdx + 2] = v;
		v.x = 0f;
		uvs[vIdx + 1] = v;
		v.y = 0f; v.x = pos.z;
		uvs[vIdx + 3] = v;

		pos.z = 0;
		pos.x = p.x - pp.x * width;
		pos.y = p.y - pp.y * width;
		vertices[vIdx] = pos;

		pos.x = p.x + pp.x * width;
		pos.y = p.y + pp.y * width;
		vertices[vIdx + 1] = pos;

		pos.x = q.x + pp.x * width;
		pos.y = q.y + pp.y * width;
		vertices[vIdx + 2] = pos;

		pos.x = q.x - pp.x * width;
		pos.y = q.y - pp.y * width;
		vertices[vIdx + 3] = pos;

		triangles[tIdx] = vIdx;
		triangles[tIdx + 1] = vIdx + 1;
		triangles[tIdx + 2] = vIdx + 2;
		triangles[tIdx + 3] = vIdx + 2;
		triangles[tIdx + 4] = vIdx + 3;
		triangles[tIdx + 5] = vIdx;
	}
}
