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

	private Renderer r;

	private Vector3[] tmpPos;

	private Vector2[] tmpSI;

	private int[] palmSortedIdx;

	public Mesh[] meshes;

	private static Color colRight = new Color(1f, 1f, 1f, 1f);

	private static Color colLeft = new Color(1f, 1f, 1f, 0f);

	public static int newSortDirection = -1;

	public void Awake()
	{
		r = GetComponent<Renderer>();
	}

	public void Init(int sn)
	{
		spriteNum = sn;
		base.gameObject.name = "Forest Chunk";
	}

	public void AddTreePos(Vector3 pos)
	{
		if (posArr == null || posArr.Length < maxTrees)
		{
			posArr = new Vector3[maxTrees];
			posNum = 0;
		}
		if (posNum >= maxTrees - 100)
		{
			return;
		}
		for (int i = 0; i < posNum; i++)
		{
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
		if (Physics.Raycast(pos, -Vector3.up, out hitInfo, 1000f, (int)Masks.groundLayerMask) && !(hitInfo.collider.tag == "Road") && !(hitInfo.normal.y <= 0.82f))
		{
			tmpPos[generatedTreeIndex] = hitInfo.point - base.transform.position;
			float x = Random.Range(scaleMin, scaleMax);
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
			if ((center - PlaneCamera.t.position).sqrMagnitude < 2250000f && planeBody.GetH() < 200f)
			{
				if (r.material.renderQueue < 3002)
				{
					r.material.renderQueue = 3002;
				}
			}
			else if (r.material.renderQueue > 3000)
			{
				r.material.renderQueue = 3000;
			}
		}
		if (newSortDirection < 0)
		{
			newSortDirection = 0;
			float num = PlaneCamera.t.eulerAngles.y;
			num -= 45f;
			if (num < 0f)
			{
				num += 360f;
			}
			if (num < 90f)
			{
				newSortDirection = 1;
			}
			else if (num < 180f)
			{
				newSortDirection = 2;
			}
			else if (num < 270f)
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
		int num = palmPos.Length;
		float[] array = new float[num];
		palmSortedIdx = new int[num];
		int num2 = 0;
		for (num2 = 0; num2 < num; num2++)
		{
			palmSortedIdx[num2] = num2;
		}
		switch (sortDirection)
		{
		case 0:
			for (num2 = 0; num2 < num; num2++)
			{
				array[num2] = 0f - palmPos[num2].z;
			}
			break;
		case 1:
			for (num2 = 0; num2 < num; num2++)
			{
				array[num2] = 0f - palmPos[num2].x;
			}
			break;
		case 2:
			for (num2 = 0; num2 < num; num2++)
			{
				array[num2] = palmPos[num2].z;
			}
			break;
		case 3:
			for (num2 = 0; num2 < num; num2++)
			{
				array[num2] = palmPos[num2].x;
			}
			break;
		}
		System.Array.Sort(array, palmSortedIdx);
	}

	public void GenerateMesh()
	{
		meshes = new Mesh[4];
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
		Vector3[] array = new Vector3[treesCount * 4];
		int[] array2 = new int[treesCount * 6];
		Vector2[] array3 = new Vector2[treesCount * 4];
		Color[] array4 = new Color[treesCount * 4];
		int num = 0;
		for (int i = 0; i < palmPos.Length; i++)
		{
			int num2 = palmSortedIdx[i];
			Vector3 vector = palmPos[num2];
			float num3 = palmSI[num2].x;
			colRight.r = num3 / (spriteNum * 5);
			colLeft.r = colRight.r;
			Vector3 vector2 = new Vector3(0f, 0f, 0f);
			Vector3 vector3 = new Vector3(0f, num3, 0f);
			int num4 = (int)palmSI[num2].y;
			int num5 = num * 4;
			array[num5] = vector + vector2;
			array[num5 + 1] = vector - vector2;
			array[num5 + 2] = vector + vector2 + vector3;
			array[num5 + 3] = vector - vector2 + vector3;
			float x = num4 % spriteNum * 1f / spriteNum;
			float y = num4 / spriteNum * 0.5f;
			array3[num5] = new Vector2(x, y);
			array3[num5 + 1] = new Vector2(x + 1f / spriteNum, y);
			array3[num5 + 2] = new Vector2(x, y + 0.5f);
			array3[num5 + 3] = new Vector2(x + 1f / spriteNum, y + 0.5f);
			array4[num5] = colRight;
			array4[num5 + 1] = colLeft;
			array4[num5 + 2] = colRight;
			array4[num5 + 3] = colLeft;
			int num6 = num * 6;
			array2[num6] = num5;
			array2[num6 + 1] = num5 + 3;
			array2[num6 + 2] = num5 + 1;
			array2[num6 + 3] = num5;
			array2[num6 + 4] = num5 + 2;
			array2[num6 + 5] = num5 + 3;
			num++;
		}
		Mesh mesh = new Mesh();
		mesh.Clear();
		mesh.vertices = array;
		mesh.triangles = array2;
		mesh.uv = array3;
		mesh.colors = array4;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		meshes[sortDirection] = mesh;
	}

	private void UpdateMesh()
	{
		GetComponent<MeshFilter>().mesh = meshes[sortDirection];
		r.enabled = true;
	}
}
