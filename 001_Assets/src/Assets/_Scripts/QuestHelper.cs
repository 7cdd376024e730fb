/*
 * Static helpers shared by the quest classes. They find free spawn points in the current star
 * system, create and fill quest fleets, pick station pairs and trade stations, and count or remove
 * a ware in the cargo of the player's ships at the current base. That cargo is kept as each ship's
 * cargoSaveString. The cargo helpers parse it into a Shop, and ClearCargo writes the changed Shop
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

internal class QuestHelper {

	/// <summary>
	/// A location is free when it is accessible, is not a wormhole, and no fleet of the current
	/// system reports it through GetSpaceLocationID(true).
	/// </summary>
	public static List<SpaceLocation> FindEmptySpaceLocations() {
		StarSystem sys = SpaceMap.GetCurrentStarSystem();
		List<SpaceLocation> l = sys.loc;
		List<Fleet> fleets = sys.fleets;
		List<string> spaceLocations = new List<string>(fleets.Count);
		List<SpaceLocation> empty = new List<SpaceLocation>(l.Count);
		foreach(Fleet f in fleets) {
			spaceLocations.Add(f.GetSpaceLocationID(true));
		}

		foreach(SpaceLocation l2 in l) {
			bool e = true;
			if(l2.Accesible() && !l2.IsWormhole) {
				foreach(string s in spaceLocations) {
					if(s == l2.id) {
						e = false;
						break;
					}
				}
				if(e)
					empty.Add(l2);
			}
		}
		return empty;
	}

	public static Fleet AddFleet(string fID, string startLoc, eFleetState st, eNation nation) {
		Fleet f = new Fleet(fID, startLoc, st, true);
		f.SetNation(nation);
		FleetManager.Add(f);
		return f;
	}

	public static void FillRandomFighters(Fleet f) {
		// Example: skill level 8 gives min 4 and max 8, so 4 to 7 fighters, because the upper
		// bound is exclusive. Level 0 clamps to 2 to 3, and high levels clamp to 6 to 12.
		int minc = Mathf.Clamp(Skills.GetLevel()/2, 2, 6 );
		int maxc = Mathf.Clamp(Skills.GetLevel(), 4, 13 );
		int c = Random.Range(minc, maxc);

		f.AddShips(ShipsManager.GetRandomFighter(), c);
	}

	public static bool Get2RandomStations(ref string station1, ref string station2) {
		Fleet[] fl = FleetManager.GetAllFleets();
		List<Fleet> sp = new List<Fleet>();

		foreach(Fleet f in fl) {
			// Candidates are fleets with a hangar and a non-empty ID, excluding the player's dock
			// and jumpgates.
			if((f.GetID() != Player.GetDockFleetID()) && (f.GetID() != "") && (f.HasHangar()) && (!f.IsJumpgate())) {
				sp.Add(f);
			}
		}

		if(sp.Count < 2)
			return false;

		station1 = sp[Random.Range(0, sp.Count)].GetID();
		station2 = station1;

		// Rerolls until the second ID differs from the first.
		while(station2 == station1)
			station2 = sp[Random.Range(0, sp.Count)].GetID();

		Fleet f1 = FleetManager.GetFleetByID(station1);
		Fleet f2 = FleetManager.GetFleetByID(station2);
		// Both refs are already overwritten when a pair closer than 1500 units makes this return
		// false.
		float distBetween = 1500f;
		if(f1.DistanceTo(f2.GetPosition())<distBetween)
			return false;

		return true;
	}

	public static List<Fleet> GetAllNonPlayerStationsForTrade() {
		Fleet[] fleets = FleetManager.GetAllFleets();
		List<Fleet> fl = new List<Fleet>();
		foreach(Fleet f in fleets) {
			// A trade station must not be the player's dock or a player fleet, must not be an
			// enemy of the player, must allow docking, and must be of station type A, B or G.
			if((f.GetID() != Player.GetDockFleetID()) && !f.IsPlayerFleet() && !Nations.AreEnemy(f.GetNation(), eNation.player) && DockingPermission.CanDockAtFleet(f)) {
				eFleetType t = f.GetFleetType();
				if(t == eFleetType.station_A || t == eFleetType.station_B || t == eFleetType.station_G) {
					fl.Add(f);
				}
			}
		}
		return fl;
	}

	public static int GetCargoCount(eWare cargo) {
		PlayerShip[] ps = Player.GetShipsInCurrentBase();
		Shop[] sh = new Shop[ps.Length];
		Shop temp = new Shop("", false);
		int q = 0;
		for(int i = 0; i < ps.Length; i++) {
			// Ships with an empty cargo string are skipped; the count sums over every other ship
			// at the base.
			if(ps[i].cargoSaveString.Length >= 1) {
				Shop ss = new Shop(ps[i].cargoSaveString, true);
				sh[i] = ss;
				q += ss.GetNum(cargo);
			}
		}
		return q;
	}

	public static void ClearCargo(eWare cargo, int maxNum) {
		PlayerShip[] ps = Player.GetShipsInCurrentBase();
		// Removes up to maxNum units, ship by ship, until maxNum reaches zero. Example: maxNum 5
		// with ships holding 3 and 4 removes 3, then 2.
		for(int i = 0; i < ps.Length && maxNum > 0; i++) {
			if(ps[i].cargoSaveString.Length >= 1) {
				Shop ss = new Shop(ps[i].cargoSaveString, true);
				int n = ss.GetNum(cargo);
				if(n>=1) {
					int towhat=Mathf.Min(n,maxNum);
					ss.Add(cargo, -towhat);
					maxNum-=towhat;
					ps[i].cargoSaveString = ss.GetSaveString();
				}
			}
		}
	}


}
