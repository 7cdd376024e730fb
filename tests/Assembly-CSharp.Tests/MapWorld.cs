using System;
using UnityEngine;

namespace GameTests
{
	// A small campaign world for the map and nation tests, made the way the Universe prefab makes it: the game's own
	// logic actions executed in order: Sol "S0" (Earth P3 with its orbits, Mars P4, a belt) and "S1" (planet P1), wormhole W1-W2.
	public static class MapWorld
	{
		public static GameObject Build()
		{
			Player.Init();
			GameObject u = new GameObject("Universe");
			Run<A_AddStarSystem>(u, a => { a.id = "S0"; a.systemName = "Sol"; a.starColor = Color.yellow; a.farOrbit = 6000; });
			Run<A_AddStarSystem>(u, a => { a.id = "S1"; a.systemName = "Vega"; a.position = new Vector3(100, 0, 50); a.farOrbit = 5000; });
			Run<A_SetDefaultStarSystem>(u, a => a.id = "S1");
			Run<A_AddPlanet>(u, a => { a.id = "P1"; a.distance = 3000; a.icon = eSpaceLocationIcon.venus; });
			Run<A_SetDefaultStarSystem>(u, a => a.id = "S0");
			Run<A_AddPlanet>(u, a => { a.id = "P3"; a.distance = 2000; a.angle = 0; a.icon = eSpaceLocationIcon.earth; a.showOrbit = true; });
			Run<A_AddPlanetRing>(u, a => { a.planetID = "P3"; a.type = eRing.saturn; });
			Run<A_AddPlanet>(u, a => { a.id = "P4"; a.distance = 4000; a.angle = 90; a.icon = eSpaceLocationIcon.mars; });
			Run<A_AddAsteroidBelt>(u, a => a.distance = 5000);
			Run<A_AddWormhole>(u, a => { a.system_A_ID = "S0"; a.system_B_ID = "S1"; a.location_A_ID = "W1"; a.location_B_ID = "W2"; });
			// Map tests start in Sol; the default system alone does not set where the player is.
			Player.currentStarSystemID = "S0";
			return u;
		}

		/// <summary>
		/// Adds the action to the Universe object, lets setup fill it in, then executes it at once,
		/// so call order is world order.
		/// </summary>
		public static T Run<T>(GameObject u, Action<T> setup) where T : Component, LevelEditor.ILogicAction
		{
			T a = u.AddComponent<T>();
			setup(a);
			a.LogicAction_Execute();
			return a;
		}

		// a fleet made as A_CreateFleet makes it, at a space location of the default system
		public static Fleet Fleet(string id, string location, eNation nation, params eShip[] ships)
		{
			A_CreateFleet cf = new A_CreateFleet { fleetID = id, createAtLocation = location, nation = nation, ships = ships,
				count = Array.ConvertAll(ships, s => 1), models = Array.ConvertAll(ships, s => 0) };
			// Fleets appear at a location of the default system, which Build leaves as S0.
			cf.LogicAction_Execute();
			// Looked up across all systems, since the action itself returns nothing.
			return FleetManager.GetFleetFromAllSystems(id);
		}
	}
}
