/*
 * Fleets are kept in each StarSystem's fleets list, which Systems() creates where it is missing,
 * so every method that starts from Systems() can loop over ss.fleets without null checks. Lookups
 * by ID check the temporary fleet first and then search either the current system or all systems.
 * Deleted fleets stay in the lists until Check removes those that are not alive, and lookups,
 * counts and saves skip them. Saving joins the fleets' save strings with '#'; loading empties
 * every system's list and adds each parsed fleet to the list of its own system.
 */
using System.Collections.Generic;
using UnityEngine;

/*---------------------
 * FleetManager: the fleets of every star system (StarSystem.fleets), plus a temporary
 * fleet that stands for an empty space location the player jumps to.
 */
public static class FleetManager {
	/// <summary>
	/// Set here only by CalculateFleetsAroundPlayer, and emptied by LoadFromString.
	/// </summary>
	public static Fleet[] fleetsAround = new Fleet[0];
	/// <summary>
	/// Never added to any system list, so only the explicit ID checks in the lookups find it; each
	/// GetTmpFleet call replaces it.
	/// </summary>
	static Fleet tmpFleet;

	// the star systems, each with its fleets list made
	static List<StarSystem> Systems() {
		List<StarSystem> all = SpaceMap.GetStarSystemsList();
		if (all != null)
			foreach (StarSystem ss in all)
				if (ss.fleets == null)
					ss.fleets = new List<Fleet>();
		return all;
	}

	/// <summary>
	/// Calls Systems() first so that the current system's list exists; returns null when there are
	/// no systems or no current system.
	/// </summary>
	static List<Fleet> CurrentFleets() {
		if (Systems() == null)
			return null;
		StarSystem ss = SpaceMap.GetCurrentStarSystem();
		return ss != null ? ss.fleets : null;
	}

	/// <summary>
	/// Skips deleted fleets, so a deleted fleet with a matching ID is never returned; the first
	/// match wins.
	/// </summary>
	static Fleet Find(List<Fleet> list, string id) {
		if (list == null)
			return null;
		foreach (Fleet f in list)
			if (!f.deleted && f.GetID() == id)
				return f;
		return null;
	}

	/// <summary>
	/// A fleet with no system goes to the default star system.
	/// </summary>
	public static void Add(Fleet f) {
		if (f != null)
			Add(f.system ?? SpaceMap.GetDefaultStarSystem(), f);
	}

	public static void Add(StarSystem ss, Fleet f) {
		if (f == null || ss == null)
			return;
		Systems();
		if (ss.fleets == null)
			ss.fleets = new List<Fleet>();
		// Any entry with the same ID is removed first, so adding the same fleet twice, or a copy
		// of it, leaves a single entry.
		ss.fleets.RemoveAll(o => o.GetID() == f.GetID());
		// Moving a fleet to another system also drops it from its old system's list.
		if (f.system != null && f.system != ss && f.system.fleets != null)
			f.system.fleets.RemoveAll(o => o.GetID() == f.GetID());
		f.system = ss;
		ss.fleets.Add(f);
	}

	public static Fleet GetFleetByID(string id) {
		if (string.IsNullOrEmpty(id))
			return null;
		// The temporary fleet wins over a stored fleet with the same ID.
		if (tmpFleet != null && tmpFleet.GetID() == id)
			return tmpFleet;
		return Find(CurrentFleets(), id);
	}

	public static Fleet GetFleetFromAllSystems(string id) {
		if (string.IsNullOrEmpty(id))
			return null;
		if (tmpFleet != null && tmpFleet.GetID() == id)
			return tmpFleet;
		List<StarSystem> all = Systems();
		if (all == null)
			return null;
		foreach (StarSystem ss in all) {
			Fleet f = Find(ss.fleets, id);
			if (f != null)
				return f;
		}
		return null;
	}

	public static Fleet[] GetAllFleets() {
		List<Fleet> list = CurrentFleets();
		if (list == null)
			return new Fleet[0];
		// Deleted fleets are filtered out, and a new array is built on each call.
		return list.FindAll(f => !f.deleted).ToArray();
	}

	public static int GetFleetsCountInCurrentSystem() {
		return GetAllFleets().Length;
	}

	// visible fleets at one map position (the fleet window cycles through them)
	public static List<Fleet> GetAllFleetsAtPosition(Vector3 pos) {
		// Uses the merge distance as the radius, so fleets closer than Fleet.mergeFleetDistance to
		// pos count as one spot.
		List<Fleet> ret = new List<Fleet>();
		foreach (Fleet f in GetAllFleets())
			if (!f.IsHidden() && f.DistanceTo(pos) < Fleet.mergeFleetDistance)
				ret.Add(f);
		return ret;
	}

	// the fleet the player is docked at, jumped to, or the nearest visible one where the player stays
	public static Fleet GetPlayerFleet() {
		// The docked fleet comes first; an empty or unknown dock ID makes GetFleetByID return
		// null.
		Fleet f = GetFleetByID(Player.GetDockFleetID());
		if (f != null)
			return f;
		Fleet jumped = JumpManager.GetFleet();
		// The jumped-to fleet counts only within 1 unit of the player, and only if it is the
		// temporary fleet or the very instance stored for its ID in the current system.
		if (jumped != null && !jumped.deleted && jumped.DistanceTo(Player.spacePosition) < 1f
			&& (jumped == tmpFleet || GetFleetByID(jumped.GetID()) == jumped))
			return jumped;
		// Otherwise the nearest visible fleet strictly closer than mergeFleetDistance is returned,
		// or null if there is none; with a threshold of 3 and fleets at distances 2 and 1, the one
		// at 1 wins.
		float best = Fleet.mergeFleetDistance;
		foreach (Fleet o in GetAllFleets()) {
			float d = o.DistanceTo(Player.spacePosition);
			if (d < best && !o.IsHidden()) {
				best = d;
				f = o;
			}
		}
		return f;
	}

	public static void CalculateFleetsAroundPlayer() {
		List<Fleet> around = new List<Fleet>();
		// Keeps only fleets for which IsAlive is true and that lie within mergeFleetDistance of
		// the player.
		foreach (Fleet f in GetAllFleets())
			if (f.IsAlive() && f.DistanceTo(Player.spacePosition) < Fleet.mergeFleetDistance)
				around.Add(f);
		fleetsAround = around.ToArray();
	}

	// removes deleted fleets and fleets without ships
	public static void Check() {
		List<StarSystem> all = Systems();
		if (all == null)
			return;
		// No list is null here, because Systems() created any that were missing.
		foreach (StarSystem ss in all)
			ss.fleets.RemoveAll(f => !f.IsAlive());
	}

	public static void MoveFleets(float time) {
		List<StarSystem> all = Systems();
		if (all == null)
			return;
		foreach (StarSystem ss in all)
			foreach (Fleet f in ss.fleets.ToArray())
				if (!f.deleted)
					f.Move(time);
	}

	public static void UpdateFleetsAfterBattle() {
		foreach (Fleet f in GetAllFleets())
			f.UpdateShipsFromSquadrons();
		// Check runs after the ship update, so fleets that are no longer alive are removed.
		Check();
	}

	public static Fleet GetTmpFleet(SpaceLocation sl) {
		// Replaces any earlier temporary fleet; it is given the current system but is not added to
		// that system's list.
		tmpFleet = new Fleet("_TMP_" + sl.id, SpaceMap.GetCurrentStarSystem(), sl.id, eFleetState.known, true);
		return tmpFleet;
	}

	// after a wormhole jump Player.currentStarSystemID is the new system and Player.spacePosition still the wormhole left behind;
	// the fleet stands at offset from the wormhole it arrives through
	public static Fleet GetTmpFleetAfterJumpToNewSystem(Vector3 offset) {
		StarSystem ss = SpaceMap.GetCurrentStarSystem();
		SpaceLocation arrival = null;
		List<Wormhole> wormholes = SpaceMap.GetWormholesList();
		if (wormholes != null && ss != null)
			foreach (Wormhole w in wormholes) {
				// a tells which end of the wormhole lies in the current system; wormholes with
				// neither end here are skipped.
				bool a = w.system_A_ID == ss.id;
				if (!a && w.system_B_ID != ss.id)
					continue;
				StarSystem other = SpaceMap.GetStarSystem(a ? w.system_B_ID : w.system_A_ID);
				SpaceLocation left = other != null ? other.GetLocation(a ? w.location_B_ID : w.location_A_ID) : null;
				// The far end counts as the wormhole just left if it lies within 5 units of
				// Player.spacePosition, and the near end is then the arrival. Example: player at
				// (100,0,0) and far end at (103,0,0) give a distance of 3, which is under 5.
				if (left != null && (left.GetSpacePosition() - Player.spacePosition).magnitude < 5f) {
					arrival = ss.GetLocation(a ? w.location_A_ID : w.location_B_ID);
					break;
				}
			}
		// With no matching wormhole the fleet stands at offset itself, gets the ID "_TMP_" and
		// gets no location ID.
		Vector3 pos = arrival != null ? arrival.GetSpacePosition() + offset : offset;
		tmpFleet = new Fleet("_TMP_" + (arrival != null ? arrival.id : ""), pos, eFleetState.known);
		tmpFleet.system = ss;
		if (arrival != null)
			tmpFleet.locationID = arrival.id;
		return tmpFleet;
	}

	public static void ClearTmpFleet() {
		tmpFleet = null;
	}

	public static bool IsTmpFleet(Fleet f) {
		// Compares object identity, so another Fleet with the same ID is not the temporary fleet.
		return f != null && f == tmpFleet;
	}

	/*---------------------
	 * Save: the fleets of all star systems, each Fleet save string followed by '#'
	 */
	public static string GetSaveString() {
		List<StarSystem> all = Systems();
		if (all == null)
			return "";
		// The temporary fleet is in no list, so it is never saved; the string ends with a '#'.
		string s = "";
		foreach (StarSystem ss in all)
			foreach (Fleet f in ss.fleets)
				if (!f.deleted)
					s += f.GetSaveString() + "#";
		return s;
	}

	public static void LoadFromString(string s) {
		// Clears the temporary fleet and the around list before rebuilding.
		tmpFleet = null;
		fleetsAround = new Fleet[0];
		List<StarSystem> all = Systems();
		if (all == null)
			return;
		foreach (StarSystem ss in all)
			ss.fleets = new List<Fleet>();
		foreach (string fs in s.Split('#')) {
			// Skips empty pieces, such as the one after the final '#'.
			if (fs.Length == 0)
				continue;
			Fleet f = Fleet.LoadFromString(fs);
			// Pieces for which Fleet.LoadFromString returns null are skipped.
			if (f != null)
				f.system.fleets.Add(f);
		}
	}
}
