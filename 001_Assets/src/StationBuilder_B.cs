/*
 * Assembles a branching station by chaining Station_B_Sector objects through child transforms
 * named _Slot. As in the A builder, one instance is created on demand and a static flag triggers
 * Build. A random start piece is placed first. Each sector then takes the oldest free slot and
 * adds its own slots, and every slot left over gets a random end cap.
 */
using UnityEngine;

using System.Collections.Generic;

public class StationBuilder_B : StationBuilder {
		
	public bool mergeMesh = true;

	public GameObject toHide;

	public StationBuilder_Modules stationBuilderModules;

	public Transform[] ends;
	public Transform[] starts;
	
	List<Station_B_Sector> sectors;
	List<Transform> slots;
	
	static StationBuilder_B instance;

	static bool rebuild;

	void Awake () {		

		Debug.Log("StationBuilder_B Awake");		

		if(instance != null) {
            Destroy(gameObject);
			return;
		}

		instance = this;

		sectors = new List<Station_B_Sector>();
		slots = new List<Transform>();
		
		var f = FleetManager.GetPlayerFleet();

		if(f != null)
		Random.InitState(f.GetID().GetHashCode());		
	}
	
	public static void LoadInstance()
	{
		Debug.Log("StationBuilder_B Init  prefab: " + ShipsManager.GetPrefab(eShip.station_B_builder));		
		var g = Instantiate(ShipsManager.GetPrefab(eShip.station_B_builder), new Vector3(200, 100, 0), Quaternion.identity);
		g.transform.Rotate(0, 20, 0);
	}
	
	public static void AddSector(Transform sector)
	{
		if(instance == null)
		{
			LoadInstance();
		}
		
		instance.AddSectorI(sector);
	}

	void AddSectorI(Transform t0)
	{				
		var sector = t0.gameObject.GetComponent<Station_B_Sector>();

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
		
		var index = Random.Range(0, starts.Length);
		var sectionGO = Instantiate(starts[index].gameObject);			
		sectionGO.transform.parent = transform;	
		sectionGO.transform.localPosition = Vector3.zero;		
		sectionGO.transform.localEulerAngles = Vector3.zero;
		AddSlots(sectionGO.transform);
		
		foreach(var s in sectors)
		{
			// Slots are taken oldest first, so the start piece's slots fill before later ones;
			// with more sectors than free slots, slots[0] throws.
			var slot = slots[0];
			slots.RemoveAt(0);
			
			s.transform.position = slot.position;
			s.transform.rotation = slot.rotation;
			// World position and rotation are copied before parenting, so the sector keeps the
			// slot's placement.
			s.transform.parent = transform;
			
			AddSlots(s.transform);
		}
		
		foreach(var slot in slots)
		{
			index = Random.Range(0, ends.Length);
			sectionGO = Instantiate(ends[index].gameObject);						

			sectionGO.transform.position = slot.position;
			sectionGO.transform.rotation = slot.rotation;
			sectionGO.transform.parent = transform;
		}

		// Clearing the lists means a later rebuild lays out only sectors added after this one.
		sectors.Clear();
		slots.Clear();

		toHide.SetActive(false);
		
		AddModules();

		if(mergeMesh)
		gameObject.SendMessage("MergeMeshNow");
		
		transform.Rotate(0, Player.GetTime() * 11, 0);
	}

	void AddSlots(Transform t0)
	{
		// Only direct children named exactly _Slot are collected.
		foreach(Transform n in t0)
		{	
			if(n.gameObject.name=="_Slot")
			{
				slots.Add( n );
			}
		}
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
}
