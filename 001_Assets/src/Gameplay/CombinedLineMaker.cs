/*
 * Rebuilds a whole mesh of line segments from a list of points on each Draw call, treating
 * consecutive pairs as one segment and building no state between calls. The z of each point scales
 * the half-width at that end, so segments can taper. Arrays hold two vertices and three triangle
 * entries per input point, which equals four vertices and six entries per pair.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

public class CombinedLineMaker : MonoBehaviour
{
	public float width = 1f;
	private Mesh mesh;

	private void Awake()
	{
		mesh = new();
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}

	private void OnDestroy()
	{
		if (mesh != null) Destroy(mesh);
	}

	public void Draw(List<float3> list)
	{
		int size = list.Count;

		Vector3[] vertices = new Vector3[size * 2];
		Vector2[] uvs = new Vector2[size * 2];
		int[] triangles = new int[size * 3];

		int tIdx = 0;
		int vIdx = 0;
		for (int i = 0; i < size; i += 2)
		{
			float2 p, q;
			p.x = list[i].x;
			p.y = list[i].y;
			q.x = list[i + 1].x;
			q.y = list[i + 1].y;

			// calc vector from p to q
			float2 dir = math.normalize(p - q);


			// calc pp 
			float2 pp;
			pp.x = dir.y;
			pp.y = -dir.x;

			Vector3 pos = Vector3.zero;

			pos.z = 0;
			// Each side is offset by width times that endpoint's z; z=0.5 with width 1 gives a
			// half-width of 0.5 at that end.
			pos.x = p.x - pp.x * width * list[i].z;
			pos.y = p.y - pp.y * width * list[i].z;
			vertices[vIdx] = pos;

			pos.x = p.x + pp.x * width * list[i].z;
			pos.y = p.y + pp.y * width * list[i].z;
			vertices[vIdx + 1] = pos;

			pos.x = q.x + pp.x * width * list[i + 1].z;
			pos.y = q.y + pp.y * width * list[i + 1].z;
			vertices[vIdx + 2] = pos;

			pos.x = q.x - pp.x * width * list[i + 1].z;
			pos.y = q.y - pp.y * width * list[i + 1].z;
			vertices[vIdx + 3] = pos;



			Vector2 v = Vector2.zero;
			v.x = v.y = 0f;
			uvs[vIdx] = v;
			v.x = 1f; v.y = 1f;
			uvs[vIdx + 2] = v;
			v.x = 0f;
			uvs[vIdx + 1] = v;
			v.y = 0f; v.x = 1f;
			uvs[vIdx + 3] = v;

			triangles[tIdx] = vIdx;
			triangles[tIdx + 1] = vIdx + 1;
			triangles[tIdx + 2] = vIdx + 2;
			triangles[tIdx + 3] = vIdx + 2;
			triangles[tIdx + 4] = vIdx + 3;
			triangles[tIdx + 5] = vIdx;

			vIdx += 4;
			tIdx += 6;
		}

		// Clearing first lets arrays of a different size replace the old ones.
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
	}

}
