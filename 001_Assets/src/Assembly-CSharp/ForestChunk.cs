/*
 * Builds and draws one chunk of billboard trees. Positions are collected with AddTreePos or
 * AddTreeTown, each also adding a shadow and collision. Generate then drops each position onto the
 * ground, randomizes its size and sprite, and pre-builds four meshes, one per sort direction.
 * Update reads the camera's yaw quadrant, which the first chunk to update computes and all chunks
 * share until LateUpdate resets it, then swaps in the matching mesh.
 */
using UnityEngine;

public class ForestChunk : MonoBehaviour
{
	public Vector3[] palmPos;

	public bool[] palmShow;

	public Vector2[] palmSI;

	public int spriteNum = 3;

	private float scaleMin = 16f;

	private float scaleMax = 19f;

	private int maxTrees = 1600;

	private Vector3 center = Vector3.zero;

	public int treesCount;

	public int sortDirection;

	private Vector3[] posArr;

	private int posNum;

	private Vector3 lastSortPos;

	private int generatedTreeIndex;

	private Renderer meshRenderer;

	private Vector3[] tmpPos;

	private Vector2[] tmpSI;

	private int[] palmSortedIdx;

	public Mesh[] meshes;

	private static Color colRight = new Color(1f, 1f, 1f, 1f);

	private static Color colLeft = new Color(1f, 1f, 1f, 0f);

	public static int newSortDirection = -1;

	public void Awake()
	{
		meshRenderer = GetComponent<Renderer>();
	}

	public void Init(int sn)
	{
		spriteNum = sn;
		base.gameObject.name = "Forest Chunk";
	}

	public void AddTreePos(Vector3 pos)
	{
		// Allocates the 1600-slot buffer on first use; Generate reads only the first posNum
		// entries.
		if (posArr == null || posArr.Length < maxTrees)
		{
			posArr = new Vector3[maxTrees];
			posNum = 0;
		}
		// Scattered trees stop 100 short of capacity, leaving room that AddTreeTown can still fill
		// up to maxTrees.
		if (posNum >= maxTrees - 100)
		{
			return;
		}
		for (int i = 0; i < posNum; i++)
		{
			// 289 is 17 squared, so a candidate within 17 units of any stored tree is dropped.
			if ((posArr[i] - pos).sqrMagnitude < 289f)
			{
				return;
			}
		}
		posArr[posNum] = pos;
		Lightmap.AddShadow(pos);
		TreeCollision.Add(pos);
		posNum++;
	}

	public void AddTreeTown(Vector3 pos)
	{
		if (posArr == null || posArr.Length < maxTrees)
		{
			posArr = new Vector3[maxTrees];
			posNum = 0;
		}
		if (posNum < maxTrees)
		{
			posArr[posNum] = pos;
			Lightmap.AddShadow(pos);
			TreeCollision.Add(pos);
			posNum++;
		}
	}

	private void CreateTree(Vector3 pos)
	{
		pos.y = 1010f;
		RaycastHit hitInfo = default(RaycastHit);
		// Casts down from height 1010 for up to 1000 units; roads and slopes whose normal.y is
		// 0.82 or less get no tree. Hits are stored relative to the chunk.
		if (Physics.Raycast(pos, -Vector3.up, out hitInfo, 1000f, (int)Masks.groundLayerMask) && !(hitInfo.collider.tag == "Road") && !(hitInfo.normal.y <= 0.82f))
		{
			tmpPos[generatedTreeIndex] = hitInfo.point - base.transform.position;
			float x = Random.Range(scaleMin, scaleMax);
			// y holds a random sprite index in 0 .. 2*spriteNum-1, which covers spriteNum columns
			// on two atlas rows.
			tmpSI[generatedTreeIndex] = new Vector2(x, Random.Range(0, spriteNum * 2));
			generatedTreeIndex++;
		}
	}

	public void Update()
	{
		if (!(PlaneCamera.t != null) || meshes == null)
		{
			return;
		}
		PlaneBody planeBody = PlayerSquadron.GetPlaneBody();
		if (planeBody != null)
		{
			// 2250000 is 1500 squared: the higher queue applies within 1500 units of the chunk
			// centre while GetH() is under 200.
			if ((center - PlaneCamera.t.position).sqrMagnitude < 2250000f && planeBody.GetH() < 200f)
			{
				if (meshRenderer.material.renderQueue < 3002)
				{
					meshRenderer.material.renderQueue = 3002;
				}
			}
			else if (meshRenderer.material.renderQueue > 3000)
			{
				meshRenderer.material.renderQueue = 3000;
			}
		}
		if (newSortDirection < 0)
		{
			newSortDirection = 0;
			float angle = PlaneCamera.t.eulerAngles.y;
			// Shifting the yaw by 45° centres each direction's quadrant on an axis; e.g. yaw 100°
			// becomes 55°, giving direction 1, and yaw 10° wraps to 325°, leaving 0.
			angle -= 45f;
			if (angle < 0f)
			{
				angle += 360f;
			}
			if (angle < 90f)
			{
				newSortDirection = 1;
			}
			else if (angle < 180f)
			{
				newSortDirection = 2;
			}
			else if (angle < 270f)
			{
				newSortDirection = 3;
			}
		}
		if (newSortDirection != sortDirection)
		{
			sortDirection = newSortDirection;
			UpdateMesh();
		}
	}

	public void LateUpdate()
	{
		newSortDirection = -1;
	}

	public int Generate()
	{
		if (posNum > 0)
		{
			// The middle stored position serves as the chunk centre for the camera distance check.
			center = posArr[posNum / 2];
		}
		generatedTreeIndex = 0;
		tmpPos = new Vector3[maxTrees];
		tmpSI = new Vector2[maxTrees];
		generatedTreeIndex = 0;
		for (int i = 0; i < posNum; i++)
		{
			CreateTree(posArr[i]);
		}
		treesCount = generatedTreeIndex;
		palmPos = new Vector3[treesCount];
		palmShow = new bool[treesCount];
		palmSI = new Vector2[treesCount];
		System.Array.Copy(tmpPos, palmPos, treesCount);
		System.Array.Copy(tmpSI, palmSI, treesCount);
		GenerateMesh();
		return treesCount;
	}

	public void Sort()
	{
		int count = palmPos.Length;
		float[] sortKeys = new float[count];
		palmSortedIdx = new int[count];
		int i = 0;
		for (i = 0; i < count; i++)
		{
			palmSortedIdx[i] = i;
		}
		switch (sortDirection)
		{
		case 0:
			for (i = 0; i < count; i++)
			{
				sortKeys[i] = 0f - palmPos[i].z;
			}
			break;
		case 1:
			for (i = 0; i < count; i++)
			{
				sortKeys[i] = 0f - palmPos[i].x;
			}
			break;
		case 2:
			for (i = 0; i < count; i++)
			{
				sortKeys[i] = palmPos[i].z;
			}
			break;
		case 3:
			for (i = 0; i < count; i++)
			{
				sortKeys[i] = palmPos[i].x;
			}
			break;
		}
		// Indices are sorted by ascending key, so direction 0 orders by descending z and 2 by
		// ascending z, with 1 and 3 doing the same on x.
		System.Array.Sort(sortKeys, palmSortedIdx);
	}

	public void GenerateMesh()
	{
		meshes = new Mesh[4];
		// The loop variable is the field itself, so Sort and GenerateOneMesh build and store a
		// mesh for each direction before it is reset to 0.
		for (sortDirection = 0; sortDirection < 4; sortDirection++)
		{
			Sort();
			GenerateOneMesh();
		}
		sortDirection = 0;
		UpdateMesh();
	}

	private void GenerateOneMesh()
	{
		Vector3[] vertices = new Vector3[treesCount * 4];
		int[] triangles = new int[treesCount * 6];
		Vector2[] uvs = new Vector2[treesCount * 4];
		Color[] colors = new Color[treesCount * 4];
		int treeIndex = 0;
		for (int i = 0; i < palmPos.Length; i++)
		{
			int palmIndex = palmSortedIdx[i];
			Vector3 palmPosition = palmPos[palmIndex];
			float treeHeight = palmSI[palmIndex].x;
			// Red carries the tree height divided by spriteNum*5, e.g. height 17.5 with 3 sprites
			// gives about 1.17; alpha 1 marks the right edge and 0 the left.
			colRight.r = treeHeight / (spriteNum * 5);
			colLeft.r = colRight.r;
			Vector3 sideOffset = new Vector3(0f, 0f, 0f);
			Vector3 heightOffset = new Vector3(0f, treeHeight, 0f);
			int spriteIndex = (int)palmSI[palmIndex].y;
			int vertexIndex = treeIndex * 4;
			vertices[vertexIndex] = palmPosition + sideOffset;
			vertices[vertexIndex + 1] = palmPosition - sideOffset;
			vertices[vertexIndex + 2] = palmPosition + sideOffset + heightOffset;
			vertices[vertexIndex + 3] = palmPosition - sideOffset + heightOffset;
			// The atlas cell is column spriteIndex % spriteNum and row spriteIndex / spriteNum,
			// each row half the height; e.g. index 4 with 3 sprites gives u 1/3 and v 0.5.
			float x = spriteIndex % spriteNum * 1f / spriteNum;
			float y = spriteIndex / spriteNum * 0.5f;
			uvs[vertexIndex] = new Vector2(x, y);
			uvs[vertexIndex + 1] = new Vector2(x + 1f / spriteNum, y);
			uvs[vertexIndex + 2] = new Vector2(x, y + 0.5f);
			uvs[vertexIndex + 3] = new Vector2(x + 1f / spriteNum, y + 0.5f);
			colors[vertexIndex] = colRight;
			colors[vertexIndex + 1] = colLeft;
			colors[vertexIndex + 2] = colRight;
			colors[vertexIndex + 3] = colLeft;
			int triangleIndex = treeIndex * 6;
			triangles[triangleIndex] = vertexIndex;
			triangles[triangleIndex + 1] = vertexIndex + 3;
			triangles[triangleIndex + 2] = vertexIndex + 1;
			triangles[triangleIndex + 3] = vertexIndex;
			triangles[triangleIndex + 4] = vertexIndex + 2;
			triangles[triangleIndex + 5] = vertexIndex + 3;
			treeIndex++;
		}
		Mesh mesh = new Mesh();
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.colors = colors;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		meshes[sortDirection] = mesh;
	}

	private void UpdateMesh()
	{
		GetComponent<MeshFilter>().mesh = meshes[sortDirection];
		meshRenderer.enabled = true;
	}
}
