/*
 * Builds a 9-slice frame mesh on a unit quad and updates it in place. Init creates the mesh once,
 * fills lists of 16 slots and sets the triangles and UVs. Calculate moves the inner grid lines so
 * the border keeps its size as the object is scaled, and writes a second UV set based on scale,
 * reusing the same lists on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;

public class MUI_update_SliceCornersNoAlloc : MonoBehaviour
{
	public float marginU = 0.2f;
	public float marginV = 0.2f;

	public float borderScale = 1.0f;

	/// <summary>
	/// A capacity of 16 sets how many default entries Init adds, one slot per grid vertex.
	/// </summary>
	readonly List<Vector2> uv2 = new List<Vector2>(16);
	readonly List<Vector3> vertices = new List<Vector3>(16);
	private MeshFilter mf;
	private Mesh mesh;

	private bool inited = false;
	private void Awake()
	{
		if (!inited)
		{
			Init();
		}
	}

	private void Init()
	{
		inited = true;
		// Assigning this mesh to the filter means later SetVertices calls change what is drawn.
		mesh = new Mesh();
		mf = GetComponent<MeshFilter>();
		mf.mesh = mesh;
		for (int i = 0; i < uv2.Capacity; i++)
		{
			uv2.Add(default);
			vertices.Add(default);
		}
		// Calculate sets the vertices before the triangles because triangle indices must refer to
		// vertices that already exist.
		Calculate();
		SetupMesh();
		mesh.RecalculateNormals();
	}

	private void SetupMesh()
	{
		mesh.triangles = new int[]
		{
				0, 1, 4, 1, 5, 4, 1, 2, 5, 2, 6, 5, 2, 3, 6, 3, 7, 6, 4, 5, 8, 5, 9, 8, 5, 6, 9, 6, 10, 9, 6, 7, 10, 7, 11,
				10, 8, 9, 12, 9, 13, 12, 9, 10, 13, 10, 14, 13, 10, 11, 14, 11, 15, 14
		};

		// Only Init sets the UVs, so later changes to the margins move vertices in Calculate but
		// leave the UVs alone.
		mesh.uv = new[]{
				new Vector2(0, 1),
				new Vector2(marginU, 1), new Vector2(1 - marginU, 1),
				new Vector2(1, 1),
				new Vector2(0, 1 - marginV), new Vector2(marginU, 1 - marginV), new Vector2(1 - marginU, 1 - marginV), new Vector2(1, 1 - marginV),
				new Vector2(0, marginV), new Vector2(marginU, marginV), new Vector2(1 - marginU, marginV), new Vector2(1, marginV),
				new Vector2(0, 0), new Vector2(marginU, 0), new Vector2(1 - marginU, 0), new Vector2(1, 0)
		};
	}

	//this function should be called after localscale of the gameobject has changed
	public void Calculate()   
	{
		// Init sets inited first, so its own call to Calculate does not recurse.
		if (!inited)
		{
			Init();
		}

		float mu = marginU;
		float mv = marginV;

		// Example: marginU 0.2, scale.x 4 and borderScale 1 give mu 0.05, which is 0.2 units once
		// the object's scale is applied.
		Vector3 scale = transform.localScale;
		mu /= scale.x;
		mv /= scale.y;

		mu *= borderScale;
		mv *= borderScale;
		vertices[0] = new Vector3(-0.5f, 0.5f, 0);
		vertices[1] = new Vector3(-0.5f + mu, 0.5f, 0);
		vertices[2] = new Vector3(0.5f - mu, 0.5f, 0);
		vertices[3] = new Vector3(0.5f, 0.5f, 0);
		vertices[4] = new Vector3(-0.5f, 0.5f - mv, 0);
		vertices[5] = new Vector3(-0.5f + mu, 0.5f - mv, 0);
		vertices[6] = new Vector3(0.5f - mu, 0.5f - mv, 0);
		vertices[7] = new Vector3(0.5f, 0.5f - mv, 0);
		vertices[8] = new Vector3(-0.5f, -0.5f + mv, 0);
		vertices[9] = new Vector3(-0.5f + mu, -0.5f + mv, 0);
		vertices[10] = new Vector3(0.5f - mu, -0.5f + mv, 0);
		vertices[11] = new Vector3(0.5f, -0.5f + mv, 0);
		vertices[12] = new Vector3(-0.5f, -0.5f, 0);
		vertices[13] = new Vector3(-0.5f + mu, -0.5f, 0);
		vertices[14] = new Vector3(0.5f - mu, -0.5f, 0);
		vertices[15] = new Vector3(0.5f, -0.5f, 0);
		for (int i = 0; i < 16; i++)
		{
			// The second UV is the position in scaled local units divided by 5, so it grows with
			// the object's size instead of staying within 0..1.
			uv2[i] = new Vector2(vertices[i].x * scale.x / 5.0f, vertices[i].y * scale.y / 5.0f);
		}

		mesh.SetVertices(vertices);
		mesh.SetUVs(1, uv2);
	}
}
