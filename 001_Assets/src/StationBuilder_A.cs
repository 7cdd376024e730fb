/*
 * Assembles a ring station from registered StationSector objects. AddSector creates the single
 * builder on demand and sets a static rebuild flag. The next Update places the sectors at
 * 45-degree steps on one disk, or on several disks stacked disksSeparation apart and turned 90
 * degrees each, adding separator, center and corridor prefabs. Build then generates modules, hides
 * toHide, optionally merges meshes and turns the station by the player's time. Random is seeded
 * from the hash of the player fleet's ID.
 */
using UnityEngine;

using System.Collections.Generic;

public class StationBuilder : MonoBehaviour
{}

public class StationBuilder_A : StationBuilder {
		
	public bool mergeMesh = true;

	public GameObject toHide;
	public float disksSeparation = 150;
	public Transform[] separator;
	public Transform[] centers;
	public Transform[] corridors;
	
	List<StationSector> sectors;
	
	public StationBuilder_Modules stationBuilderModules;

	static StationBuilder_A instance;

	static bool rebuild;

	void Awake () {		

		Debug.Log("StationBuilder_A Awake");		

		if(instance != null) {
            Destroy(gameObject);
			return;
		}

		instance = this;

		InitModules();
	}

	int currentSector;

	void InitModules()
	{		
		sectors = new List<StationSector>();

		var f = FleetManager.GetPlayerFleet();

		if(f != null)
		Random.InitState(f.GetID().GetHashCode());		
	}
	
	public static void Init()
	{
		Debug.Log("StationBuilder_A Init  prefab: " + ShipsManager.GetPrefab(eShip.station_A_builder));		
		// AddSector relies on the prefab's Awake, which runs inside Instantiate for an active
		// object, to set instance.
		Instantiate(ShipsManager.GetPrefab(eShip.station_A_builder), new Vector3(0, 100, 0), Quaternion.identity);
	}
	
	public static void AddSector(Transform sector)
	{
		if(instance == null)
		{
			Init();
		}
		
		instance.AddSectorI(sector);
	}

	void AddSectorI(Transform t0)
	{	
		var sector = t0.gameObject.GetComponent<StationSector>();

		if(sector == null)
		return;

		sectors.Add(sector);
		rebuild = true;
	}

	void Update()
	{
		if(rebuild)
		{
			Build();
		}
	}
	
	void Build()
	{
		rebuild = false;
		int sectorCount = sectors.Count;

		currentSector = 0;

		if(sectorCount < 9)
		{
			BuildDisk(sectorCount, 0, sectorCount * 45);
		}
		else
		{
			// With 11 sectors, disksCount = 1 + 10/8 = 2 and addToDisk = 11/2 + 1 = 6, so disk 0
			// gets 6 sectors and disk 1 gets min(6, 5) = 5.
			var disksCount = 1 + (sectorCount-1) / 8;
			int leftToAdd = sectorCount;
			int addToDisk = sectorCount / disksCount + 1; 
			if(addToDisk > 8) 
			{
				addToDisk = 8;
			}

			for(int i=0; i<disksCount; i++)
			{
				sectorCount = Mathf.Min(addToDisk, leftToAdd);
				leftToAdd -= addToDisk;

				var angle = i * 90;
				var offset = disksSeparation * i;

				BuildDisk(sectorCount, offset, angle);			
				// The first disk uses the last center, the last disk uses center 0, and any middle
				// disk uses center 1.
				BuildCenter(offset, angle, i==0 ? centers.Length-1 : (i==disksCount-1) ? 0 : 1);				
				BuildCorridors(sectorCount, offset, angle, Random.Range(0, corridors.Length));
			}
		}
		
		AddModules();

		toHide.SetActive(false);
		
		if(mergeMesh)
		gameObject.SendMessage("MergeMeshNow");
		
		transform.Rotate(0, Player.GetTime() * 11, 0);
	}

	void AddModules()
	{
		var m = stationBuilderModules;

		if(m == null)
		return;

		m.Reset();
		
		m.AddSlots(transform);
		m.GenerateModules();
	}

	void BuildDisk(int sectorCount, float offsetY, float startAngle)
	{
		// Separator type 0 opens a partial disk, type 1 sits between sectors and type 2 closes a
		// partial disk; a full disk of eight uses type 1 throughout.
		int type = sectorCount < 8 ? 0 : 1;

		// Runs one step past the sector count to place the closing separator: 3 sectors put
		// separators at 0, 45, 90 and 135 degrees from the start angle.
		for(int i=0; i<=sectorCount; i++)
		{
			if(i == sectorCount)
			{
				if(i < 8)
				{
					type = 2;
				}
			}

			var sectionGO = Instantiate(separator[type].gameObject);			
			sectionGO.transform.parent = transform;	
			sectionGO.transform.localPosition = Vector3.up * offsetY;		
			sectionGO.transform.localEulerAngles = new Vector3(0, i*45 + startAngle, 0);

			type = 1;

			if(i==sectorCount)
			break;			

			var sectorGO = sectors[currentSector++].gameObject;
			sectorGO.transform.parent = transform;		
			sectorGO.transform.localPosition = Vector3.up * offsetY;	
			sectorGO.transform.localEulerAngles = new Vector3(0, i*45 + startAngle, 0);
		}
	}

	void BuildCenter(float offsetY, float startAngle, int index)
	{
		var netGO = Instantiate(centers[index].gameObject);
		netGO.transform.parent = transform;	
		netGO.transform.localPosition = Vector3.up * offsetY;		
		netGO.transform.localEulerAngles = new Vector3(0, startAngle, 0);
	}

	void BuildCorridors(int sectorCount, float offsetY, float startAngle, int type)
	{
		float angle0 = startAngle;
		float angle1 = startAngle + 180;

		// Each disk gets two corridors 180 degrees apart by default; 4 sectors instead give
		// start-45 and start-135.
		switch(sectorCount)
		{
		case 4: 
		angle0 = startAngle - 45;
		angle1 = angle0-90;
		break;

		case 5: 
		angle0 = startAngle;
		angle1 = angle0-135;
		break;

		case 6: 
		case 7: 
		angle0 = startAngle + 45;
		angle1 = startAngle + 180 + 45;
		break;
		}

		BuildCorridor(offsetY, angle0, type);
		BuildCorridor(offsetY, angle1, type);
	}

	void BuildCorridor(float offsetY, float startAngle, int type)
	{
		var netGO = Instantiate(corridors[type].gameObject);
		netGO.transform.parent = transform;	
		netGO.transform.localPosition = Vector3.up * offsetY;		
		netGO.transform.localEulerAngles = new Vector3(0, startAngle, 0);
	}
}
