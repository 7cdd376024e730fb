/*
 * Maps eShip IDs to categories by fixed numeric ranges and keeps a static list of ShipPair entries
 * that link IDs to prefabs. Init fills that list once by instantiating and then destroying the
 * ShipsManager resource prefab. GetPrefab, GetShipID, GetPrefabList and GetShipName call Init
 * first. GetGroupData caches a start/end range per Group. Random helpers choose fighters and light
 * military ships.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipsManager : MonoBehaviour
{
	[IconAtlas]
	public enum Group {
		None,
		SpaceStation,
		GroundStation,
		Carrier,
		Capital,
		Minor,
		Static, // e.g. outpost, depot
		Num
	};
	
	public const int maxModulesInStation = 14;
	public const int maxModulesInStation_SpaceStyleA = 16;

	public const int maxNumberOfBigShipsInFleet = 12;
	
	private static List<ShipPair> pairs;
	
	private static Dictionary<Group, GroupKey> cachedGroups;

	// Optimalize for shooting
	static eShip lastRandomFighter = eShip.CI_interceptor;

	/// <summary>
	/// Station, player ship, transporter and fighter IDs are numeric bounds in eShip; the group
	/// limits below split the low IDs into jump gates, stations, ground stations, carriers and big
	/// ships.
	/// </summary>
	const int firstStationID = 21;
	const int lastStationID = 111;
	const int firstPlayerShipID = 460;
	const int playerShipsEndID = 613;
	const int firstPlayerTransporterID = 600;
	const int lastPlayerTransporterID = 612;
	const int firstRandomFighterID = 730;

	const int jumpGateLast = 19;
	const int station_B_last = 99;
	const int groundStationLast = 199;
	const int carrierLast = 299;
	const int bigShipLast = 399;

	/// <summary>
	///  should we use eShip.prefIDX instead of ShipPair / ShipsManager.GetPrefab() to reduce GameObject.instantiate calls?
	/// </summary>
	public static bool UseCount(eShip shipID) {
		// True for every ID from 460 upward.
		return (int)shipID >= firstPlayerShipID;
	}

	public static bool IsPlayerTransporter(eShip shipID) {
		// Both ends are inclusive, so IDs 600 through 612 count as transporters; they also fall
		// inside the player ship range.
		return (int)shipID >= firstPlayerTransporterID && (int)shipID <= lastPlayerTransporterID;
	}

	public static bool IsStation(eShip shipID) {
		return (int)shipID >= firstStationID && (int)shipID <= lastStationID;
	}
	
	/// <summary>
	///  should we use eShip.prefIDX instead of ShipPair / ShipsManager.GetPrefab() to reduce GameObject.instantiate calls?
	/// </summary>
	public static bool UseModel(eShip shipID) {
		// True only for IDs 200 through 399, the carrier and big ship ranges.
		if ((int)shipID <= groundStationLast) return false;
		if ((int)shipID > bigShipLast) return false;
		return true;
	}
	
	/// <summary>
	///  are there hangars in a ship/station so enemy AI can try to land on top of it?
	/// </summary>
	public static bool HasHangar(eShip shipID) {
		switch(shipID) {
		case eShip.jumpGate:
		case eShip.station_A_landing_hangar:
		case eShip.station_B_landing_hangar:
		case eShip.station_G_landing_hangar:
		case eShip.lightCarrier:
		case eShip.carrier:
		case eShip.fuelShip:
		case eShip.outpost:
			return true;
		default:
			return false;
		}
	}
	
	public static Group GetGroup(eShip ship)
	{
		// Depot and outpost are checked before the ranges, so they count as Static wherever their
		// IDs fall.
		if (ship == eShip.depot || ship == eShip.outpost) {
			return Group.Static;
		}
		// The checks run in ascending order, so each one applies only above the previous limit;
		// for example, ID 250 fails the first three and becomes Carrier.
		if (ship <= GetLastJumpGateID()) {
			return Group.None;
		} else if (ship <= GetLastStation_B_ID()) {
			return Group.SpaceStation;
		} else if (ship <= GetLastGroundStationID()) {
			return Group.GroundStation;
		} else if (ship <= GetLastCarrierID()) {
			return Group.Carrier;
		} else if (ship < GetLastBigShipID()) {
			return Group.Capital;
		} else {
			return Group.Minor;
		}
	}
	
	/// <summary>
	/// Gets the index of fuel ship, @see eShip enum.
	/// </summary>
	public static eShip GetFuelShipID()
	{
		return eShip.fuelShip;
	}
	
	public static eShip GetTransporterID()
	{
		return eShip.transporter;
	}

	public static eShip GetPassengerShipID()
	{
		return eShip.passengerShip;
	}
	

	public static eShip GetCarrierID()
	{
		return eShip.lightCarrier;
	}
	
	public static eShip GetLightMilitaryShipID()
	{
		// Random.Range with int arguments excludes the upper bound, so it yields 0 to 2 and each
		// of the three cases can be chosen.
		switch (Random.Range(0, 3)) {
			case 0: return eShip.destroyer;
			case 1: return eShip.frigate;
			case 2: return eShip.frigate_heavy;
		}
		return eShip.frigate;
	}
	
	public static int GetBaseClass()
	{
		// Example: skill level 7 gives 1 + 7/3 = 3, and Random.Range(0, 3) returns a class from 0
		// to 2; the clamp caps the exclusive bound at 5.
		int basePlaneClass = Mathf.Clamp(1 + Skills.GetLevel() / 3, 0, 5);
		return Random.Range(0, basePlaneClass);
	}
	
	// avoid picking the same fighter twice in a row
	public static eShip GetRandomFighter() {
		// The ID is 730 + class*10 + slot, where slot runs 0 to 4. For class 2 and slot 4 this is
		// 754; if 754 was the last pick, it steps back 2 to 752, while lower slots step forward 1,
		// so the result stays in the same group of five.
		int playerStatusForFighter = GetBaseClass();
		int planeInGroup = Random.Range(0, 5);
		eShip s = (eShip)(firstRandomFighterID + playerStatusForFighter * 10 + planeInGroup);
		if (s == lastRandomFighter) {
			if (planeInGroup == 4) {
				s -= 2;
			} else {
				s += 1;
			}
		}
		lastRandomFighter = s;
		return lastRandomFighter;
	}
	
	public static GroupKey GetGroupData(Group group)
	{
		// Each group's bounds are computed once and then served from the static cache.
		if (cachedGroups == null) {
			cachedGroups = new Dictionary<Group, GroupKey>();
		}
		
		if (cachedGroups.ContainsKey(group)) {
			return cachedGroups[group];
		}
		
		GroupKey key;
		GetGroupBounds(group, out key);
		
		System.Type type = typeof(eShip);
		// The end is pulled back to the first ID in the range that has no eShip value. For
		// example, if Capital runs 300 to 399 and 317 is undefined, the cached end becomes 317.
		for (int i=(int)key.start; i<(int)key.end; i++) {
			if (!System.Enum.IsDefined(type, i)) {
				key.end = (eShip)i;
				break;
			}
		}
		
		cachedGroups.Add(group, key);

		return key;
	}
	
	public struct GroupKey
	{
		public eShip start;
		public eShip end;
	}
	
	/// <summary>
	/// Each group starts one past the previous group's limit, and Minor runs up to eShip.num.
	/// </summary>
	static void GetGroupBounds(Group group, out GroupKey key)
	{
		switch (group) {
		case Group.None:
			key.start = 0;
			key.end = GetLastJumpGateID();
			return;
		case Group.SpaceStation:
			key.start = GetLastJumpGateID() + 1;
			key.end = GetLastStation_B_ID();
			return;
		case Group.GroundStation:
			key.start = GetLastStation_B_ID() + 1;
			key.end = GetLastGroundStationID();
			return;
		case Group.Carrier:
			key.start = GetLastGroundStationID() + 1;
			key.end = GetLastCarrierID();
			return;
		case Group.Capital:
			key.start = GetLastCarrierID() + 1;
			key.end = GetLastBigShipID();
			return;
		case Group.Minor:
			key.start = GetLastBigShipID() + 1;
			key.end = eShip.num;
			return;
		default:
			key.start = 0;
			// Any other group gets end -1, so the trimming loop in GetGroupData does not run.
			key.end = (eShip)(-1);
			return;
		}
	}
	
	public static bool IsPlayerShip(eShip ship) {
		int id = (int)ship;
		int firstPlayerShip = firstPlayerShipID;
		int playerShipsEnd = playerShipsEndID;
		// The range is half-open: 460 is a player ship, 613 is not.
		if (id >= firstPlayerShip && id < playerShipsEnd) {
			return true;
		}
		return false;
	}

	public static eShip GetLastJumpGateID() {
		return (eShip)jumpGateLast;
	}

	public static eShip GetLastStation_A_ID() {
		return eShip.station_A_landing_hangar;
	}

	public static eShip GetLastStation_B_ID() {
		return (eShip)station_B_last;
	}

	public static eShip GetLastGroundStationID() {
		return (eShip)groundStationLast;
	}

	public static eShip GetLastCarrierID() {
		return (eShip)carrierLast;
	}

	public static eShip GetLastBigShipID() {
		return (eShip)bigShipLast;
	}
	
	public static void AddPair(ShipPair sp)
	{
		// The list is created on first use, so ShipPair.Awake can register entries before anything
		// else has touched it.
		if (pairs == null) {
			pairs = new List<ShipPair>();
		}
		pairs.Add(sp);
	}

	private static void Init()
	{
		// Once pairs exists, this does nothing. Otherwise, instantiating the resource runs Awake
		// on any ShipPair components in it, and each one adds itself through AddPair.
		if (pairs != null) {
			return;
		}
		Destroy(Instantiate((GameObject)Resources.Load("_PARAMETERS/ShipsManager")));
	}
	
	public static GameObject GetPrefab(eShip s, bool showError = true)
	{
		Init();
		// Linear search; the first pair with a matching ID wins, and null is returned if none
		// matches.
		foreach (ShipPair sp in pairs) {
			if (sp.shipID == s) {
				if (showError && sp.prefab == null){ 
					Debug.LogError("Prefab null for ship: " + sp.shipID.ToString());
				}
				return sp.prefab;
			}
		}
		if (showError) {
			Debug.LogError("Ship not fund in ship manager: " + s.ToString());
		}
		return null;
	}

	public static eShip GetShipID(string prefabID)
	{
		Init();
		foreach (ShipPair sp in pairs) {
			// Compares against the prefab asset name; when no name matches, P_interceptor_A is
			// returned.
			if (sp.prefab.name == prefabID) {
				return sp.shipID;
			}
		}
		return eShip.P_interceptor_A;
	}
	
	public static List<ShipPair> GetPrefabList()
	{
		Init();
		return pairs;
	}
	
	public static List<ShipPair> GetPairs()
	{
		// Unlike GetPrefabList, this skips Init and returns null if no pair has registered yet.
		return pairs;
	}

	public static string GetShipName(eShip ship)
	{
		Init();
		// Searches from the end, so a later-registered pair for the same ID takes precedence;
		// returns an empty string if there is no match or no prefab.
		for (int i=pairs.Count-1; i>=0; i--) {
			if (pairs[i].shipID == ship) {
				GameObject obj = pairs[i].prefab;
				if (obj != null) {
					return obj.GetComponent<PlaneBody>().GetPlaneName();
				}
			}
		}
		return string.Empty;
	}
}
