/*
 * Models a campaign-map fleet as a list of ship entries (kind, count, model) plus a place: either
 * a space location of a star system or a free position, with an optional target fleet it travels
 * toward at a fixed speed per hour. For battles, GenerateSquadrons turns each entry into a
 * Squadron and remembers which entry each came from; UpdateShipsFromSquadrons must run afterwards
 * to write survivors back and pay the bounty when the fleet is wiped out. GetSaveString and
 * LoadFromString round-trip the state as one '|'-separated line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/*---------------------
 * Fleet: ships of one nation (also a station or a jump gate) in a star system,
 * at a space location or in open space, optionally flying to another fleet.
 */
public class Fleet {
	/// <summary>
	/// One entry: count ships of one kind sharing a model number; spawnedShips holds the same
	/// objects, so a battle updates counts in place.
	/// </summary>
	public class sShip {
		public eShip shipID;
		public int count;
		/// <summary>
		/// Random 1..9999 for kinds that use models, otherwise 0 (see AddShips).
		/// </summary>
		public int model;
	}

	public static int currentShipModel;
	public const float mergeFleetDistance = 20f;
	/// <summary>
	/// A target 120 units away takes GetTimeToDestignation = ceil(120 / 50) = 3 hours.
	/// </summary>
	const float speed = 50f;		// space units per hour

	internal StarSystem system;
	internal string locationID = "";
	/// <summary>
	/// locationID stays set while travelling; only when atLocation is true does GetPosition use the
	/// location's position instead of the stored one.
	/// </summary>
	internal bool atLocation;
	Vector3 position;
	string id;
	string myName = "";
	eNation nation = eNation.neutral;
	eFleetState state;
	string destFleetID = "";
	int cashOnDestroy;
	int scoreOnDestroy;
	internal bool deleted;
	List<sShip> ships = new List<sShip>();
	/// <summary>
	/// Index-aligned with squadrons, so results map back to the right entries even if ships is
	/// pruned in between.
	/// </summary>
	sShip[] spawnedShips;
	Squadron[] squadrons;

	// isStation: locId names a space location; false: locId names a fleet to create this one at
	public Fleet(string id, string locId, eFleetState st, bool isStation)
		: this(id, SpaceMap.GetDefaultStarSystem(), locId, st, isStation) {
	}

	// in open space: the star system is the default one when FleetManager.Add adds the fleet
	public Fleet(string id, Vector3 pos, eFleetState st) {
		this.id = id;
		position = pos;
		state = st;
	}

	public Fleet(string id, StarSystem ss, string locId, eFleetState st, bool isStation) {
		this.id = id;
		system = ss;
		state = st;
		if (isStation) {
			locationID = locId;
			atLocation = true;
			SpaceLocation sl = ss != null ? ss.GetLocation(locId) : null;
			if (sl != null)
				position = sl.GetSpacePosition();
			return;
		}
		// Copies the place of the fleet named by locId; if there is none, the fleet keeps the
		// given system and a zero position.
		Fleet at = FleetManager.GetFleetFromAllSystems(locId);
		if (at == null)
			return;
		system = at.system;
		locationID = at.locationID;
		atLocation = at.atLocation;
		position = at.GetPosition();
	}

	public string GetID() { return id; }
	public string GetMyName() { return myName; }
	public void SetName(string n) { myName = n ?? ""; }
	public eNation GetNation() { return nation; }
	public void SetNation(eNation n) { nation = n; }
	public bool IsPlayerFleet() { return nation == eNation.player; }
	public bool IsEnemy() { return Nations.AreEnemy(nation, eNation.player); }
	public bool IsKnown() { return state == eFleetState.known; }
	public bool IsHidden() { return state == eFleetState.hidden; }
	public void Hide() { state = eFleetState.hidden; }
	public bool IsJumpgate() { return HasShip(eShip.jumpGate); }
	public bool IsAlive() { return !deleted && GetSize() > 0; }

	public void SetExtraData(int cash, int score, string name) {
		cashOnDestroy = cash;
		scoreOnDestroy = score;
		SetName(name);
	}

	public void Delete() {
		deleted = true;
		squadrons = null;
	}

	public eFleetType GetFleetType() {
		// An unknown fleet reveals no type, and a jump gate is reported before its ships are
		// looked at.
		if (state == eFleetState.unknown)
			return eFleetType.unknown;
		if (IsJumpgate())
			return eFleetType.jumpGate;
		bool civil = false, military = false;
		eFleetType type = eFleetType.unknown;
		foreach (sShip s in ships) {
			eShip sh = s.shipID;
			ShipsManager.Group g = ShipsManager.GetGroup(sh);
			eFleetType t = eFleetType.unknown;
			if (g == ShipsManager.Group.SpaceStation)
				t = sh <= ShipsManager.GetLastStation_A_ID() ? eFleetType.station_A : eFleetType.station_B;
			else if (g == ShipsManager.Group.GroundStation)
				t = ShipsManager.IsStation(sh) ? eFleetType.station_G : eFleetType.smallStation;
			else if (g == ShipsManager.Group.Static)
				t = sh == eShip.outpost ? eFleetType.outpost : eFleetType.depot;
			else if (sh == eShip.transporter || sh == eShip.passengerShip || ShipsManager.IsPlayerTransporter(sh))
				civil = true;
			else
				military = true;
			// Among station-like ships the smallest eFleetType value wins; only with none of them
			// does any military ship make it a carrier, then any civil ship a civil ship.
			if (t != eFleetType.unknown && (type == eFleetType.unknown || t < type))
				type = t;
		}
		if (type != eFleetType.unknown)
			return type;
		if (military)
			return eFleetType.carrier;
		if (civil)
			return eFleetType.civilShip;
		return type;
	}

	/*---------------------
	 * Place and travel
	 */
	public string GetSpaceLocationID(bool evenIfMoving = true) {
		if (!atLocation && !evenIfMoving)
			return "";
		return locationID;
	}

	public Vector3 GetPosition() {
		if (atLocation && system != null) {
			SpaceLocation sl = system.GetLocation(locationID);
			if (sl != null)
				return sl.GetSpacePosition();
		}
		return position;
	}

	public float DistanceTo(Vector3 pos) {
		return (GetPosition() - pos).magnitude;
	}

	public void FlyToFleet(string fleetID) {
		destFleetID = fleetID ?? "";
	}

	public string GetDestFleetID() { return destFleetID; }

	Fleet GetDestFleet() {
		// The target must be in the same star system, not deleted and not this fleet; otherwise
		// the fleet counts as not travelling.
		if (destFleetID == "" || system == null || system.fleets == null)
			return null;
		foreach (Fleet f in system.fleets)
			if (!f.deleted && f.id == destFleetID && f != this)
				return f;
		return null;
	}

	public void Move(float hours = 1f) {
		Fleet dest = GetDestFleet();
		if (dest == null)
			return;
		Vector3 from = GetPosition();
		Vector3 to = dest.GetPosition();
		// Arrives when the step covers the rest: with 80 units left and hours = 2, 100 >= 80, so
		// it snaps to the target and takes its location; otherwise it moves speed * hours closer
		// and leaves its location.
		if ((to - from).magnitude <= speed * hours) {
			position = to;
			locationID = dest.locationID;
			atLocation = dest.atLocation;
			return;
		}
		position = Vector3.MoveTowards(from, to, speed * hours);
		atLocation = false;
	}

	// depth limits the chain of fleets that fly to moving fleets
	public Vector3 GetPositionInTime(float hours, int depth) {
		Vector3 p = GetPosition();
		Fleet dest = GetDestFleet();
		if (dest == null)
			return p;
		// Follows the target's own predicted position until depth reaches 3, then its current
		// position, so fleets chasing each other in a cycle stop recursing.
		Vector3 to = depth < 3 ? dest.GetPositionInTime(hours, depth + 1) : dest.GetPosition();
		return Vector3.MoveTowards(p, to, speed * hours);
	}

	public bool IsMoving() {
		Fleet dest = GetDestFleet();
		return dest != null && DistanceTo(dest.GetPosition()) > 0.5f;
	}

	public int GetTimeToDestignation() {
		Fleet dest = GetDestFleet();
		if (dest == null)
			return 0;
		return Mathf.CeilToInt(DistanceTo(dest.GetPosition()) / speed);
	}

	public bool DoesReachedDestination() {
		return GetDestFleet() != null && !IsMoving();
	}

	public bool IsSpawnedInCurrentLocation() {
		if (squadrons == null)
			return false;
		foreach (Squadron s in squadrons)
			if (s != null)
				return true;
		return false;
	}

	/*---------------------
	 * Ships
	 */
	public void AddShips(eShip ship, int count = 1, int model = -1) {
		if (model < 0)
			model = ShipsManager.UseModel(ship) ? UnityEngine.Random.Range(1, 10000) : 0;
		ships.Add(new sShip { shipID = ship, count = count, model = model });
	}

	public List<sShip> GetShipsList() { return ships; }

	public int GetSize() {
		int n = 0;
		foreach (sShip s in ships)
			n += s.count;
		return n;
	}

	public bool HasShip(eShip ship) {
		foreach (sShip s in ships)
			if (s.shipID == ship && s.count > 0)
				return true;
		return false;
	}

	public bool HasHangar() {
		foreach (sShip s in ships)
			if (s.count > 0 && ShipsManager.HasHangar(s.shipID))
				return true;
		return false;
	}

	public bool HasShipyard() { return FactoryManager.IsFactoryInFleet(eFactory.shipyard, this); }
	public bool HasFuelShip() { return HasShip(ShipsManager.GetFuelShipID()); }

	public bool HaveStationAB() {
		foreach (sShip s in ships)
			if (s.count > 0 && ShipsManager.GetGroup(s.shipID) == ShipsManager.Group.SpaceStation)
				return true;
		return false;
	}

	public int CountDepotOrOputpost() {
		int n = 0;
		foreach (sShip s in ships)
			if (s.shipID == eShip.depot || s.shipID == eShip.outpost)
				n += s.count;
		return n;
	}

	public bool TryToRemoveOneShip(eShip ship) {
		foreach (sShip s in ships)
			if (s.shipID == ship && s.count > 0) {
				s.count--;
				return true;
			}
		return false;
	}

	public void RemoveEmptyShips() {
		ships.RemoveAll(s => s.count <= 0);
	}

	// explodes the fleet: its spawned ships and the fleet itself
	public void DestroyShips() {
		// Clearing ships and marking deleted makes IsAlive false and turns a later
		// UpdateShipsFromSquadrons into a no-op, so no bounty is paid this way.
		if (squadrons != null)
			foreach (Squadron s in squadrons)
				if (s != null)
					s.Eliminate();
		ships.Clear();
		Delete();
	}

	public Squadron[] GenerateSquadrons(Vector3 shipsPos, Vector3 stationsPos, bool setDepotPosition) {
		spawnedShips = ships.ToArray();
		squadrons = new Squadron[spawnedShips.Length];
		// Ships on the positive-z side face along -z, all others along +z.
		Quaternion heading = Quaternion.LookRotation(new Vector3(0, 0, shipsPos.z > 0 ? -1 : 1));
		int mobile = 0;
		for (int i = 0; i < spawnedShips.Length; i++) {
			sShip s = spawnedShips[i];
			GameObject prefab = ShipsManager.GetPrefab(s.shipID, false);
			// Empty entries or kinds without a prefab leave a null slot, keeping squadrons aligned
			// with spawnedShips.
			if (s.count < 1 || prefab == null)
				continue;
			ShipsManager.Group g = ShipsManager.GetGroup(s.shipID);
			bool station = g == ShipsManager.Group.SpaceStation || g == ShipsManager.Group.GroundStation || g == ShipsManager.Group.Static;
			GameObject go = new GameObject("Squadron " + id + " " + s.shipID);
			if (g == ShipsManager.Group.Static)
				go.transform.position = setDepotPosition ? stationsPos : Vector3.zero;
			else if (station)
				go.transform.position = stationsPos;
			else {
				// Mobile squadrons spread sideways alternately: offsets 0, -300, +300, -600, +600
				// for mobile = 0..4.
				go.transform.position = shipsPos + Vector3.right * (mobile % 2 == 0 ? 1 : -1) * ((mobile + 1) / 2) * 300f;
				go.transform.rotation = heading;
				mobile++;
			}
			Squadron sq = go.AddComponent<Squadron>();
			sq.prefab = prefab;
			sq.countStart = s.count;
			// Stations and model-using kinds deploy all ships at once; others keep the Squadron's
			// default wave size.
			sq.waveSize = (station || ShipsManager.UseModel(s.shipID)) ? s.count : sq.waveSize;
			sq.deployImmediately = true;
			sq.isStation = station;
			// A fleet that Nations.AreEnemy does not mark hostile to the player spawns as a
			// friend.
			sq.party = IsEnemy() ? eParty.enemy : eParty.friend;
			sq.nation = nation;
			sq.fleetID = id;
			sq.model = s.model;
			sq.Refresh();
			squadrons[i] = sq;
		}
		return squadrons;
	}

	// writes the battle result back: ships left in the squadrons spawned from this fleet
	public void UpdateShipsFromSquadrons() {
		if (squadrons == null || deleted)
			return;
		// The bounty is paid only when this update takes the fleet from some ships to none; null
		// squadron slots keep their entry's count.
		bool had = GetSize() > 0;
		for (int i = 0; i < squadrons.Length; i++)
			if (squadrons[i] != null)
				spawnedShips[i].count = squadrons[i].GetCount();
		RemoveEmptyShips();
		if (had && GetSize() == 0) {
			GoldManager.Add(cashOnDestroy);
			Player.AddScore(scoreOnDestroy);
		}
	}

	/*---------------------
	 * Save: system|id|location|atLocation|x|y|state|nation|name(base64)|cash|score|dest|ship@count@model,...
	 */
	internal string GetSaveString() {
		StringBuilder sb = new StringBuilder();
		foreach (sShip s in ships)
			sb.Append((int)s.shipID).Append('@').Append(s.count).Append('@').Append(s.model).Append(',');
		// Only x and y are saved, so z reloads as 0; "R" with the invariant culture keeps floats
		// exact and parseable under any locale.
		Vector3 p = GetPosition();
		return string.Join("|", system.id, id, locationID, atLocation ? "1" : "0",
			p.x.ToString("R", CultureInfo.InvariantCulture), p.y.ToString("R", CultureInfo.InvariantCulture),
			((int)state).ToString(), ((int)nation).ToString(), Convert.ToBase64String(Encoding.UTF8.GetBytes(myName)),
			cashOnDestroy.ToString(), scoreOnDestroy.ToString(), destFleetID, sb.ToString());
	}

	internal static Fleet LoadFromString(string s) {
		string[] a = s.Split('|');
		// An unknown star system yields null; malformed numbers throw from the Parse calls.
		StarSystem ss = SpaceMap.GetStarSystem(a[0]);
		if (ss == null)
			return null;
		// The open-space constructor does no lookup; the place fields are then set directly.
		Fleet f = new Fleet(a[1], new Vector3(float.Parse(a[4], CultureInfo.InvariantCulture), float.Parse(a[5], CultureInfo.InvariantCulture), 0f), (eFleetState)int.Parse(a[6]));
		f.system = ss;
		f.locationID = a[2];
		f.atLocation = a[3] == "1";
		f.nation = (eNation)int.Parse(a[7]);
		f.myName = Encoding.UTF8.GetString(Convert.FromBase64String(a[8]));
		f.cashOnDestroy = int.Parse(a[9]);
		f.scoreOnDestroy = int.Parse(a[10]);
		f.destFleetID = a[11];
		// The ships field ends with ',', so empty pieces are dropped; "12@3@4571," gives one entry
		// of 3 ships of kind 12 with model 4571.
		foreach (string sh in a[12].Split(',', StringSplitOptions.RemoveEmptyEntries)) {
			string[] b = sh.Split('@');
			f.ships.Add(new sShip { shipID = (eShip)int.Parse(b[0]), count = int.Parse(b[1]), model = int.Parse(b[2]) });
		}
		return f;
	}
}
