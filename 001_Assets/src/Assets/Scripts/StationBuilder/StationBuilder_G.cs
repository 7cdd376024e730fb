using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif


public class StationBuilder_G : StationBuilder
{
	public bool mergeMesh = true;
	public StationBuilder_Modules stationBuilderModules;
	public GameObject toHide;
	public Transform[] hubs;

	private List<Station_G_Sector> sectors;
	private List<Transform> slots;
	private static StationBuilder_G instance;
	private static bool rebuild;
	public static GameObject asteroid;

	void Awake()
	{
		Debug.Log( "StationBuilder_G Awake" );
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
		}

		sectors = new List<Station_G_Sector>();
		slots = new List<Transform>();

		Fleet f = FleetManager.GetPlayerFleet();
		if (f != null)
			UnityEngine.Random.InitState(f.GetID().GetHashCode());
	}


	public static bool Exist()
	{
		return instance != null;
	}

	public static void LoadInstance()
	{
		Object.Instantiate(ShipsManager.GetPrefab( eShip.station_G_builder, true ), new Vector3(0,0,0), Quaternion.identity);
	}


	public static void AddSector( Transform sector )
	{
		if (instance == null)
		{
			LoadInstance();
		}
		instance.AddSectorI( sector );
	}
	void AddSectorI( Transform t0 )
	{
		Station_G_Sector sector = t0.gameObject.GetComponent< Station_G_Sector >();
		if (sector == null)
			return;
		if (t0.gameObject.GetComponentInChildren< DockingTrigger >())
			sectors.Insert( 0, sector );
		else
			sectors.Add( sector );

		rebuild = true;
	}


	void Update ()
	{
		if (rebuild)
		{
			Build();
		}
	}


	void Build()
	{
		BigShipKeepDistanse.StationOrTerrain ();

		Vector3 position = Vector3.zero;
		if (Location.HasTerrain ())
			StartCoroutine (AdjustHeight ());
		else if (asteroid == null)
			asteroid = Object.Instantiate(Resources.Load("Asteroid_Base") as GameObject, Vector3.zero, Quaternion.identity);


		Debug.Log( "================== Build");

		rebuild = false;
		StationBuilder_Modules sbm = GetComponent< StationBuilder_Modules >();

		int hubsCount = 1;
		if (sectors.Count > 6)
		{
			if (sectors.Count < 10)
			{
				position = new Vector3( 0, 0, -250 );
				hubsCount = 2;
			}
			else
			{
				position = new Vector3( 0, 0, -500 );
				hubsCount = 3;
			}
		}

		for (int i = 0; i < hubsCount; i++)
		{
			int hubType = 0;
			if (hubsCount == 1)
			{
				hubType = 3;
			}
			if (i > 0)
			{
				if (i == hubsCount-1)
				{
					hubType = 2;
				}
				else
				{
					hubType = 1;
				}
			}
			GameObject g = Object.Instantiate(hubs[hubType].gameObject);
			g.transform.parent = transform;
			g.transform.localPosition = position + new Vector3( 0, 0, 500*i );
			g.transform.localEulerAngles = Vector3.zero;
			AddSlots(g.transform);
		}



		Debug.Log( "Slots num: " + slots.Count.ToString() );
		if (slots.Count > 0)
		{
			foreach(Station_G_Sector s in sectors)
			{
				if (slots.Count == 0) break;

				Transform t0 = slots[0];
				slots.RemoveAt(0);

				s.transform.position = t0.position;
				s.transform.rotation = t0.rotation;
				s.transform.parent = this.transform;
				AddSlots(s.transform);
			}
		}

		sectors.Clear();
		slots.Clear();


		AddModules();

		toHide.SetActive(false);

		if (mergeMesh)
			gameObject.SendMessage("MergeMeshNow");
	}


	void AddModules()
	{
		StationBuilder_Modules sbm = stationBuilderModules;
		if (sbm == null)
			return;

		sbm.Reset();
		sbm.AddSlots( transform );

		sbm.GenerateModules();
	}


	void AddSlots( Transform t0 )
	{
		foreach( Transform t1 in t0 )
		{
			if (t1.gameObject.name == "_Slot")
			{
				slots.Add( t1 );
			}
		}
	}


	IEnumerator AdjustHeight()
	{
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		RaycastHit hitInfo = new RaycastHit();
		if (Physics.Raycast (new Vector3 (0, 1000, 0), -Vector3.up, out hitInfo, 2000, (int)Masks.groundLayerMask))
		{
			transform.position = hitInfo.point;
		}
		
	}
}
