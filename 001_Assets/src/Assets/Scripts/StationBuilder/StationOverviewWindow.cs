/*
 * Lists the docked station's modules as stacked tags and prints a summary of faction, population
 * and production. In construct mode it lists the modules that can still be built, or hides the
 * tags and shows the summary when the station is full. Each enable recounts into static arrays
 * indexed by factory, which StationModuleWindow reads through GetModuleCount.
 */
using System.Collections.Generic;
using UnityEngine;

public class StationOverviewWindow : MonoBehaviour
{
	/// <summary>
	/// Selects between built modules (false) and buildable modules (true).
	/// </summary>
	public bool construct;
	public float offsetY = -3f;
	private List<GameObject> tags;
	public GameObject tagPrefab;
	public TextMesh overview;

	private Fleet fleet;
	/// <summary>
	/// Seventeen counters indexed by eFactory, reallocated on every count; null until the first
	/// count runs.
	/// </summary>
	static private int[] modulesCount;
	static private eShip[] shipByModule;

	void OnEnable()
	{
		Init();
	}

	void Init()
	{
		if (construct)
		{
			// The station counts as full at 14 modules, or 16 for the type A range.
			if (CountAllModules() < GetMaxModules())
			{
				overview.gameObject.SetActive( false );
			}
			else
			{
				overview.gameObject.SetActive( true );
				if (tags != null && tags.Count > 0)
				{
					foreach(GameObject g in tags)
					{
						Destroy( g );
					}
				}

				if (tags != null)
					tags.Clear();

				tagPrefab.SetActive( false );
				return;
			}
		}

		CountModules();
		PrintOverview();
		CreateTags();
	}




	static public int GetModuleCount( eFactory f )
	{
		return modulesCount[ (int)f ];
	}

	/// <summary>
	/// GetShipsRange falls back to the type A range, so a fleet with no landing hangar also gets
	/// 16.
	/// </summary>
	int GetMaxModules()
	{
		eShip st, en;
		GetShipsRange(out st, out en);
		int max = 14;
		if (st == eShip.station_A_farm) max = 16;
		return max;
	}

	/// <summary>
	/// Picks the ship range of the first landing hangar of type A, B or G found in the fleet; the
	/// range excludes the hangar itself, since callers loop while ship &lt; max.
	/// </summary>
	void GetShipsRange( out eShip min, out eShip max )
	{
		min = eShip.station_A_farm;
		max = eShip.station_A_landing_hangar;
		fleet = FleetManager.GetFleetByID( Player.GetDockFleetID() );
		if (fleet == null)
		{
			return;
		}
		foreach(Fleet.sShip ship in fleet.GetShipsList())
		{
			if (ship.shipID == eShip.station_A_landing_hangar)
			{
				min = eShip.station_A_farm;
				max = eShip.station_A_landing_hangar;
				return;
			}
			else
			if (ship.shipID == eShip.station_B_landing_hangar)
			{
				min = eShip.station_B_farm;
				max = eShip.station_B_landing_hangar;
				return;
			}
			else
			if (ship.shipID == eShip.station_G_landing_hangar)
			{
				min = eShip.station_G_farm;
				max = eShip.station_G_landing_hangar;
				return;
			}
		}
	}

	void CountModulesToBuild()
	{
		eShip st, en;
		GetShipsRange(out st, out en);

		// CountModules calls back into this method while construct is set, so it is cleared here
		// to get the built counts without endless recursion.
		construct = false;
		CountModules();
		construct = true;

		int[] finished = modulesCount;
		modulesCount = new int[17];
		int i = modulesCount.Length;
		while (i-- > 0)
		{
			modulesCount[i] = 0;
		}

		for(eShip ship = st; ship < en; ship++)
		{
			eFactory factory = FactoryManager.GetFactoryFromShip( ship );
			// Factories with index up to 4 are offered only if one is already built; e.g.
			// finished[2] of 0 gives 0, while factory 7 always gives 1.
			if ((int)factory <= 4 && finished[ (int)factory ] < 1)
			{
				modulesCount[ (int)factory ] = 0;
			}
			else
			{
				modulesCount[ (int)factory ] = 1;
				shipByModule[ (int)factory ] = ship;
			}
		}
	}

	/// <summary>
	/// Every ship that maps to a factory counts, landing hangars included.
	/// </summary>
	int CountAllModules()
	{
		int count = 0;
		fleet = FleetManager.GetFleetByID( Player.GetDockFleetID() );
		if (fleet == null)
		{
			return count;
		}
		foreach(Fleet.sShip ship in fleet.GetShipsList())
		{
			if (FactoryManager.GetFactoryFromShip( ship.shipID ) != eFactory.num)
				count++;
		}
		return count;
	}

	void CountModules()
	{
		modulesCount = new int[17];
		shipByModule = new eShip[17];
		if (construct)
		{
			CountModulesToBuild();
			return;
		}

		fleet = FleetManager.GetFleetByID( Player.GetDockFleetID() );
		if (fleet == null)
		{
			return;
		}
		List< Fleet.sShip > ships = fleet.GetShipsList();
		int i = modulesCount.Length;
		while (i-- > 0)
		{
			modulesCount[i] = 0;
		}
		// shipByModule keeps the last ship of each factory so a tag can show that ship type.
		foreach(Fleet.sShip ship in ships)
		{
			eFactory factory = FactoryManager.GetFactoryFromShip( ship.shipID );
			if (factory != eFactory.num)
			{
				modulesCount[ (int)factory ]++;
				shipByModule[ (int)factory ] = ship.shipID;
			}
		}
	}
	
	void CreateTags()
	{
		if (tags == null)
			tags = new List<GameObject>();

		if (tags.Count > 0)
		{
			foreach(GameObject g in tags)
			{
				Destroy( g );
			}
		}
		tags.Clear();

		// The template is briefly activated so the clones start active, then hidden again.
		tagPrefab.SetActive( true );
		int offsetCount = 0;
		for (int i = 0; i < modulesCount.Length; i++)
		{
			if (modulesCount[i] == 0)
				continue;
			eFactory factory = (eFactory)i;
			if (factory == eFactory.num || factory == eFactory.landing_hangar)
			{
				continue;
			}

			// Each tag sits offsetY times scale below the last; with offsetY -3 and scale 1 the
			// third tag is 6 units down.
			GameObject newTag = Instantiate( tagPrefab, tagPrefab.transform.position + Vector3.up * offsetCount * offsetY * MUI_data.scale, tagPrefab.transform.rotation );
			newTag.transform.parent = tagPrefab.transform.parent;
			newTag.transform.localScale *= MUI_data.scale;
			newTag.GetComponent< ModuleTag >().Setup( shipByModule[i], modulesCount[i] );
			tags.Add( newTag );
			offsetCount++;
		}
		tagPrefab.SetActive( false );
	}

	void PrintOverview()
	{
		if (overview == null || construct)
			return;

		overview.text =  Trl.Get("tFaction") + ": " + (fleet != null ? Nations.GetName(fleet.GetNation()): "" );
		overview.text +=  "\n" + Trl.Get("tPopulation") + ": " + GetPopulation();
		overview.text +=  "\n" + GetProductionText();
		overview.SendMessage("TextChanged");
	}

	/// <summary>
	/// 57 plus 300 for each module at factory index 15; two such modules give 657.
	/// </summary>
	int GetPopulation()
	{
		return 57 + modulesCount[ 15 ] * 300;
	}

	/// <summary>
	/// Lists each of 15 wares with production above zero, adding " xN" when above one and trimming
	/// the last comma; returns empty when nothing is produced.
	/// </summary>
	string GetProductionText()
	{
		if (fleet == null)
		{
			return "";
		}
		
		int[] produces = new int[15];
		int[] needs = new int[15];
		FactoryManager.FillDemandArray( fleet.GetID(), ref produces, ref needs );

		int total = 0;
		int totalProd = 0;
		string s = "";
		for (int i = 0; i < 15; i++)
		{
			total += needs[i];
			totalProd += produces[i];
		}
		if (totalProd > 0)
		{
			s += Trl.Get("tProduction") + ":";
			for (int i = 0; i < 15; i++)
			{
				if (produces[i] > 0)
				{
					s += " " + Ware.GetWareName( (eWare)i ) + (produces[i] > 1 ? " x" + produces[i].ToString() : "") + ",";
				}
			}
			if (s[s.Length-1] == ',')
			{
				s = s.Substring(0, s.Length-1);
			}
		}
		return s;
	}
}
