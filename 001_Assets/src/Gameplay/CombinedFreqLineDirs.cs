/*
 * Builds one dynamic mesh of square markers, each rotated to face along a from→to direction and
 * placed either on the end point or pulled back from it. Each marker uses four vertices, four UVs
 * and six triangle entries in CPU-side lists; GetPos picks the centre and angle, and SetupCap
 * writes the rotated corners. Add and Remove change the count and need UpdateMeshData afterwards,
 * while Move edits in place and ApplyMove uploads positions and UVs.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class CombinedFreqLineDirs : MonoBehaviour
{
	public float width = 1f;
	public float dist = 1f;
	private Mesh mesh;
	private List<Vector3> vertices;
	private List<Vector2> uvs;
	private List<int> triangles;
	public int capacity = 100;

	private void Awake()
	{
		mesh = new();
		mesh.MarkDynamic();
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

	public int Add(float2 from, float2 to, bool atEnd)
	{
		GetPos(from, to, atEnd, out float2 p, out float angle);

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

		SetupCap(vIdx, tIdx, ref pos, ref v, p, angle);

		return vIdx / 4;
	}

	public void Remove(int idx)
	{
		int vertexCount = vertices.Count;
		// Same slot rules as the other line meshes: a middle removal shifts later markers down one
		// index and lowers their triangle entries by four; otherwise the last marker is trimmed.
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

	public void Move(int idx, float2 from, float2 to, bool atEnd)
	{
		GetPos(from, to, atEnd, out float2 p, out float angle);

		int vIdx = idx * 4;
		int tIdx = idx * 6;

		Vector3 pos = Vector3.zero;
		Vector2 v = Vector2.zero;
		SetupCap(vIdx, tIdx, ref pos, ref v, p, angle);
	}

	public void ApplyMove()
	{
		mesh.SetVertices(vertices);
		mesh.SetUVs(0, uvs);
		mesh.UploadMeshData(false);
	}

	/// <summary>
	/// The angle is measured from straight up to the direction, counter-clockwise positive. Off the
	/// end, the marker backs away from to by dist, lengthened by half the cube of the smaller
	/// direction component: along an axis that term is 0, while at 45° it is 0.5·0.707³ ≈ 0.18, so
	/// calcDist ≈ 1.18·dist.
	/// </summary>
	private void GetPos(float2 from, float2 to, bool atEnd, out float2 p, out float angle)
	{
		Vector2 dir = to - from;
		dir.Normalize();

		angle = Vector2.SignedAngle(Vector2.up, dir);

		if (atEnd)
		{
			p = to;
			return;
		}

		float calcDist = dist;
		float curve = Mathf.Min(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
		calcDist += calcDist * 0.5f * curve * curve * curve;
		p.x = to.x - dir.x * calcDist;
		p.y = to.y - dir.y * calcDist;
	}

	/// <summary>
	/// Standard 2D rotation of the offset (w, h) by angle degrees about the origin.
	/// </summary>
	private void Rotate(ref float w, ref float h, float angle)
	{
		float ww = Mathf.Cos(angle * Mathf.Deg2Rad) * w - Mathf.Sin(angle * Mathf.Deg2Rad) * h;
		float hh = Mathf.Sin(angle * Mathf.Deg2Rad) * w + Mathf.Cos(angle * Mathf.Deg2Rad) * h;
		w = ww;
		h = hh;
	}

	private void SetupCap(
		int vIdx, int tIdx,
		ref Vector3 pos, ref Vector2 v,
		float2 p, float angle)
	{
		v.x = v.y = 0f;
		uvs[vIdx] = v;
		v.x = 1f; v.y = 1f;
		uvs[vIdx + 2] = v;
		v.x = 0f;
		uvs[vIdx + 1] = v;
		v.y = 0f; v.x = 1f;
		uvs[vIdx + 3] = v;

		// Each corner offset of ±width is rotated before adding p, so the square turns about its
		// own centre; corner order and triangles match the unrotated square quad layout.
		float w = -width, h = -width;
		Rotate(ref w, ref h, angle);
		pos.z = 0;
		pos.x = p.x + w;
		pos.y = p.y + h;
		vertices[vIdx] = pos;

		w = -width; h = width;
		Rotate(ref w, ref h, angle);
		pos.x = p.x + w;
		pos.y = p.y + h;
		vertices[vIdx + 1] = pos;

		w = width; h = width;
		Rotate(ref w, ref h, angle);
		pos.x = p.x + w;
		pos.y = p.y + h;
		vertices[vIdx + 2] = pos;

		w = width; h = -width;
		Rotate(ref w, ref h, angle);
		pos.x = p.x + w;
		pos.y = p.y + h;
		vertices[vIdx + 3] = pos;

		triangles[tIdx] = vIdx;
		triangles[tIdx + 1] = vIdx + 1;
		triangles[tIdx + 2] = vIdx + 2;
		triangles[tIdx + 3] = vIdx + 2;
		triangles[tIdx + 4] = vIdx + 3;
		triangles[tIdx + 5] = vIdx;
	}
}
