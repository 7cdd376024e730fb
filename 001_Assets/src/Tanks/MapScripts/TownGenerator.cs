/*
 * Builds a rectangular grid of building prefabs centred on this object and answers static queries
 * about whether a point lies inside the town rectangle. Generate runs at most once per instance.
 * It calls GenerateTown, which picks side, low or high prefabs by ring and records a yaw for each
 * block. Two frames later it applies those yaws, and four frames after that it sends MergeMeshNow
 * to this object. The static area rectangle is shared by every instance: Awake zeroes it,
 * OnDisable pushes it out to 20000 on each bound, and nothing shown here sets any other value.
 */
using System;
using UnityEngine;
using System.Collections;

public class TownGenerator : MonoBehaviour
{
	public bool generateOnStart;
	public GameObject[] prefabHi;
	public GameObject[] prefabLo;
	public GameObject[] prefabSide;
	public GameObject[] prefabFactory;
	public GameObject[] prefabAirfield;
	public GameObject[] prefabStorage;
	public GameObject[] prefabFuelTank;
	public GameObject[] prefabHQ;
	public GameObject[] prefabRefinery;
	public GameObject[] prefabCoalMine;
	public GameObject[] prefabTownAA;
	public Vector2 size = new Vector2(3, 3);
	/// <summary>
	/// World-unit spacing between neighbouring block centres.
	/// </summary>
	private int blockSize = 300;
	public static eParty party = eParty.enemy;
	/// <summary>
	/// Read by InsideTown as minX, minZ, maxX, maxZ in x, y, z, w.
	/// </summary>
	private static Vector4 area = new Vector4(20000, 20000, 20000, 20000);

	public void Awake()
	{
		area = Vector4.zero;
	}

	public void Start()
	{
		if(generateOnStart)
			StartCoroutine(Generate());
	}

	public void OnDisable()
	{
		area = new Vector4(20000, 20000, 20000, 20000);
	}

	public static bool InsideTown(Vector3 pos)
	{
		return InsideTown(pos, 100);
	}

	public static bool InsideTown(Vector3 pos, float margin)
	{
		// With the zeroed area and margin 100, a point counts as inside when both x and z lie
		// within -100..100.
		return !(pos.x + margin < area.x || pos.x - margin > area.z || pos.z + margin < area.y || pos.z - margin > area.w);
	}

	public static float GetH(Vector3 pos, float h)
	{
		// Uses a zero margin, so only points within the rectangle itself get the fixed height
		// 19.5; all others keep h.
		if(InsideTown(pos, 0))
			return 19.5f;
		return h;
	}

	private bool ready;

	public IEnumerator Generate()
	{
		// Set before any work, so later calls end at once.
		if(ready)
			yield break;
		ready = true;

		GenerateTown();

		yield return null;
		yield return null;

		//-- Rotate:

		if(parts != null)
		{
			for (int i = 0; i < parts.Length; i++)
			{
				// Slots for skipped corners stay null with rotation 0, so both checks are needed.
				if(parts[i] != null && rotation[i] != 0)
					parts[i].Rotate(0, rotation[i], 0);
			}
		}
		
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		gameObject.SendMessage("MergeMeshNow");
	}
	
	private int[] rotation;
	private Transform[] parts;

	void GenerateTown()
	{
		int seed = UnityEngine.Random.Range(0, 10);
		// Origin is taken from size before the adjustments below, so that the grid is centred on
		// the transform.
		Vector3 pos0 = transform.position - new Vector3(size.x - 1, 0, size.y - 1) * 0.5f * blockSize;

		// A 1x2 grid becomes 2x1, and 2x1 is kept; every other size is raised to at least 3 on
		// each axis, so 1x1 becomes 3x3.
		if(size.x == 1 && size.y == 2)
		{
			size.x = 2;
			size.y = 1;
		}
		else if(size.x != 2 || size.y != 1)
		{
			size.x = Mathf.Max(size.x, 3);
			size.y = Mathf.Max(size.y, 3);
		}

		parts = new Transform[(int)(size.x * size.y)];
		rotation = new int[(int)(size.x * size.y)];
		int partIndex = 0;

		// y counts along size.x and maps to world X; x counts along size.y and maps to world Z.
		for (int y = 0; y < size.x; y++)
		{
			for (int x = 0; x < size.y; x++)
			{
				bool rot = true;
				int corner = x + y;
				// Skips the four corners; on a 3x3 grid that leaves 5 blocks, so parts ends with
				// unused slots.
				if(size.x > 1 && size.y > 1)
					if (corner == 0 || corner == (size.x + size.y - 2) || (y == 0 && x == size.y - 1) || (x == 0 && y == size.x - 1))
						continue;

				GameObject[] pref = null;
				// The outer ring takes side prefabs and the next ring low ones, so high prefabs
				// appear only from 5x5 upward.
				if (y == 0 || x == 0 || y == size.x - 1 || x == size.y - 1)
					pref = prefabSide;
				else if (y == 1 || x == 1 || y == size.x - 2 || x == size.y - 2)
					pref = prefabLo;
				else
					pref = prefabHi;
				
				Vector3 pos = pos0 + new Vector3(y, 0, x) * blockSize;
				GameObject prefab = pref[seed % pref.Length];
				// seed starts at 0..9 and then advances by 1 or 2, cycling through the array
				// without repeating the same prefab twice in a row when the array has more than
				// two entries.
				seed += UnityEngine.Random.Range(1, 3);
				GameObject go = Instantiate(prefab, pos, prefab.transform.rotation);

				parts[partIndex] = go.transform;

				// Edge blocks get a fixed yaw for their side, while interior blocks get a random
				// multiple of 90.
				if (y == 0) // left
				{
					rotation[partIndex] = 180;
				}
				else if (y == size.x - 1) // right
				{
					rotation[partIndex] = 0;
				}
				else if (x == 0) // down
				{
					rotation[partIndex] = 90;
				}
				else if (x == size.y - 1) // up
				{
					rotation[partIndex] = 270;
				}
				else
				{
					rotation[partIndex] = 90 * UnityEngine.Random.Range(0, 4);
				}

				partIndex++;

				if (rot)
					go.transform.parent = transform;
				go.SetActive(true);
			}
		}
	}
}
