/*
 * Runs a periodic expansion simulation for each nation across star systems. On every fixed-length
 * cycle it first refreshes each nation's sectors. It then tries to spread into a neighbouring
 * star, builds or upgrades units inside existing sectors, and makes a second expansion attempt.
 * SectorInfo recounts its nation's fleets each cycle and decides which unit type may come next.
 * The unit classes add ships to fleets and choose upgrades by finding the least-represented
 * production slot in the sector. Location picking shares static scratch arrays that FillLocations
 * writes and GetSuitableLocation and BuildMineOutpost read straight after, so those calls must not
 * interleave.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;

[DefaultExecutionOrder(417)]
public class ExpanseModule : MonoBehaviour {
	private static bool isEnabled = false;
	/// <summary>
	/// Number of cycles already simulated. TimePassed compares it with Time / updateInterval to
	/// know how many cycles are still owed.
	/// </summary>
	private static int totalCycles = 0;
	/// <summary>
	/// Star ids listed here are skipped by cycle start and by the progress phase, and are removed
	/// from the expansion candidates.
	/// </summary>
	private static readonly ByteList blockedStars = new ByteList();
	internal static int nextFleetId = 1;

	/// <summary>
	/// Location indices of the current star, reset to identity by FillLocations and then permuted
	/// by Array.Sort together with the scores.
	/// </summary>
	private static int[] locTempSortArray = new int[200];
	/// <summary>
	/// Per-planet slices of MaxLocationsPerPlanet entries, with planet n starting at n * 16 and
	/// ended by -1 when shorter. Its 160 slots equal MaxPlanetsInSector * MaxLocationsPerPlanet.
	/// </summary>
	internal static readonly int[] planetsTempLocations = new int[160];
	private static int[] locTempResultArray = new int[100];
	/// <summary>
	/// For each location index of the last star passed to FillLocations, holds the fleet sitting
	/// there, or null.
	/// </summary>
	internal static readonly Fleet[] locTempFleets = new Fleet[200];
	private static List<StarSystem> starTempList = new List<StarSystem>(60);
	private static readonly Dictionary<string, Fleet> tempLocToFleet = new Dictionary<string, Fleet>(200);
	private static int[] locScoreArray = new int[200];
	/// <summary>
	/// One shared buffer that every Collect*Data call clears and returns, so a caller must use the
	/// result before the next collect call.
	/// </summary>
	private static float[] productionTempArray = new float[7];

	/// <summary>
	/// Static copy of the serialized array, so the static cycle methods can reach the nations.
	/// </summary>
	private static NationExpanse[] nations;

	[SerializeField]
	private NationExpanse[] _nations;

	public enum UnitLocation { Space, Ground }

	/// <summary>
	/// Values are powers of two so a nation's allowedUnits can be tested as a bitmask.
	/// </summary>
	public enum UnitType { Mine = 1, Outpost = 2, Depot = 4, Station = 8 }

	internal const int MaxLocationsPerPlanet = 16;
	internal const int MaxPlanetsInSector = 10;

	public static int Time { get; private set; }

	public const string IDPrefix = "EF";

	/// <summary>
	/// One cycle runs per this many units of Time.
	/// </summary>
	private const int updateInterval = 168;

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log(string msg) {
	}

	/// <summary>
	/// Initializes each nation before subscribing, so that InitWorld and TimePassed only ever see
	/// initialized nations.
	/// </summary>
	private void Awake() {
		nations = new NationExpanse[_nations.Length];
		for (int i = 0; i < nations.Length; i++) {
			nations[i] = _nations[i];
			nations[i].Initialize();
		}
		Universe.onReady += InitWorld;
		Player.timePassed += TimePassed;
	}

	private void OnDestroy() {
		Universe.onReady -= InitWorld;
		Player.timePassed -= TimePassed;
	}

	/// <summary>
	/// Adds the primary star as a sector for every nation before existing fleets are scanned.
	/// </summary>
	private static void InitWorld() {
		SetPrimaryStar(SpaceMap.GetStarSystem(Player.currentStarSystemID));
		InitExpanseSectors();
	}

	/// <summary>
	/// Creates a sector for each star holding a fleet whose ID marks it as self-spawned, assigned
	/// to the nation owning that fleet. Every sector then counts its units and re-registers the
	/// units that should be for sale.
	/// </summary>
	private static void InitExpanseSectors() {
		List<StarSystem> starSystems = SpaceMap.GetStarSystemsList();
		for (int i = 0; i < starSystems.Count; i++) {
			if (starSystems[i].fleets != null) {
				for (int j = 0; j < starSystems[i].fleets.Count; j++) {
					Fleet f = starSystems[i].fleets[j];
					if (SectorInfo.IsSelfFleet(f))
						PutFleetInfoToSector(starSystems[i], f);
				}
			}
		}

		for (int i = 0; i < nations.Length; i++)
			for (int j = 0; j < nations[i].sectors.Count; j++) {
				nations[i].sectors[j].BeginCycle();
				nations[i].sectors[j].ValidateBuyableUnits();
			}

	}

	private static void PutFleetInfoToSector(StarSystem ss, Fleet f) {
		for (int i = 0; i < nations.Length; i++)
			if (f.GetNation() == nations[i].nation)
				nations[i].GetOrCreateSector(ss);
	}

	/// <summary>
	/// Catches up on every missed cycle. For example, at totalCycles 1 a jump of Time to 700 gives
	/// 700 / 168 = 4, so three cycles run. While disabled, Time does not advance.
	/// </summary>
	private static void TimePassed(int deltaTime) {
		if (!isEnabled)
			return;
		Time += deltaTime;
		int count = ((Time / updateInterval) - totalCycles);
		for (int i = 0; i < count; i++) {
			// The order matters. The first settlement pass never falls back, progress then marks
			// sectors' actions, and the second pass can use anyActionTaken to settle anyway.
			BeginCycle();
			SettlementPhase(false);
			ProgressPhase();
			SettlementPhase(true);
			totalCycles++;
		}
	}

	public static void Enable() {
		isEnabled = true;
	}

	public static void Disable() {
		isEnabled = false;
	}

	public static void DisableStar(byte starId, bool disable) {
		if (disable)
			blockedStars.Add(starId);
		else
			blockedStars.Remove(starId);
	}

	/// <summary>
	/// Adds a new sector directly for every nation with no existence check.
	/// </summary>
	private static void SetPrimaryStar(StarSystem ss) {
		for (int i = 0; i < nations.Length; i++)
			nations[i].sectors.Add(new SectorInfo(nations[i], ss));
	}

	/// <summary>
	/// Blocked sectors keep last cycle's counts and flags because they are not regathered.
	/// </summary>
	private static void BeginCycle() {
		for (int i = 0; i < nations.Length; i++)
			for (int j = 0; j < nations[i].sectors.Count; j++) {
				SectorInfo sector = nations[i].sectors[j];
				if (blockedStars.Contains(SpaceMap.StarIdFromString(sector.ID)))
					continue;
				sector.BeginCycle();
			}
	}

	/// <summary>
	/// Each nation gets at most one expansion per call. If the outpost fails in the fallback pass
	/// and the source sector took no action this cycle, the target star still becomes a sector.
	/// </summary>
	private static void SettlementPhase(bool settleIfNoAction) {
		for (int i = 0; i < nations.Length; i++) {
			StarSystem expansionStar = GetNextExpansableStar(nations[i], settleIfNoAction, out var fromSector);
			if (expansionStar == null)
				continue;
			if (!BuildOutpost(nations[i], expansionStar)) {
				if (fromSector != null) {
					if (settleIfNoAction && !fromSector.anyActionTaken) {
						nations[i].GetOrCreateSector(expansionStar);
					}
				}
				continue;
			}
			SectorInfo info = nations[i].GetSectorInfo(expansionStar.id);
			// Marks the new sector done so that, after the first pass, ProgressPhase leaves it
			// alone this cycle.
			info.cycleDone = true;
		}
	}

	/// <summary>
	/// Each sector that is neither done nor blocked builds at most one unit, in the priority order
	/// outpost, mine, depot, station. It then upgrades every unit not yet done.
	/// </summary>
	private static void ProgressPhase() {
		for (int i = 0; i < nations.Length; i++) {
			for (int j = 0; j < nations[i].sectors.Count; j++) {
				SectorInfo sector = nations[i].sectors[j];
				if (sector.cycleDone || blockedStars.Contains(SpaceMap.StarIdFromString(sector.ID)))
					continue;
				StarSystem star = SpaceMap.GetStarSystem(sector.ID);
				if (sector.CanBuildOutpost())
					BuildOutpost(nations[i], star);
				else if (sector.CanBuildMine())
					BuildUnit(nations[i], star, UnitLocation.Ground, UnitType.Mine);
				else if (sector.CanBuildDepot())
					BuildUnit(nations[i], star, UnitLocation.Space, UnitType.Depot);
				else if (sector.CanBuildStation())
					BuildUnit(nations[i], star, UnitLocation.Space, UnitType.Station);
				sector.Upgrade();
			}
		}
	}

	/// <summary>
	/// Nations without mines place the outpost at the best space location. Nations with mines tie
	/// it to the best ground location.
	/// </summary>
	private static bool BuildOutpost(NationExpanse nation, StarSystem star) {
		if ((nation.allowedUnits & UnitType.Mine) == 0)
			return BuildUnit(nation, star, UnitLocation.Space, UnitType.Outpost);
		return BuildMineOutpost(nation, star);
	}

	/// <summary>
	/// GetSuitableLocation fills locTempFleets first, and the orbit search below depends on that.
	/// The planet of the chosen ground spot supplies the first free orbit location; otherwise the
	/// best space location is used.
	/// </summary>
	private static bool BuildMineOutpost(NationExpanse nation, StarSystem star) {
		SpaceLocation groundLocation = GetSuitableLocation(nation, star, UnitLocation.Ground);
		if (groundLocation == null)
			return false;
		SpaceLocation spaceLocation = null;
		SpaceLocation planet = SpaceLocationUtility.GetPlanetOf(star, groundLocation);
		if (planet != null) {
			int resCount = SpaceLocationUtility.GetPlanetLocations(star, planet, locTempResultArray);
			for (int i = 0; i < resCount; i++) {
				// locTempResultArray now holds this planet's location indices, which also index
				// locTempFleets and star.loc.
				if (locTempFleets[locTempResultArray[i]] == null && star.loc[locTempResultArray[i]].location == eLocation.lo_orbit) {
					spaceLocation = star.loc[locTempResultArray[i]];
					break;
				}
			}
		}
		if (spaceLocation == null)
			spaceLocation = GetSuitableLocation(nation, star, UnitLocation.Space);
		if (spaceLocation == null)
			return false;
		nation.SettleIn(star, spaceLocation, UnitType.Outpost);
		return true;
	}

	private static bool BuildUnit(NationExpanse nation, StarSystem star, UnitLocation locType, UnitType type) {
		SpaceLocation location = GetSuitableLocation(nation, star, locType);
		if (location == null) return false;
		nation.SettleIn(star, location, type);
		return true;
	}

	/// <summary>
	/// The first sector, in list order, that is ready and has a candidate wins. Candidates are
	/// neighbours outside the nation, not blocked, and reached by a wormhole recorded in
	/// JumpedWormholes.
	/// </summary>
	private static StarSystem GetNextExpansableStar(NationExpanse nation, bool settleIfNoAction, out SectorInfo fromSector) {
		fromSector = null;
		for (int i = 0; i < nation.sectors.Count; i++) {
			if (!nation.IsReadyForExpanseFrom(nation.sectors[i], settleIfNoAction))
				continue;
			string expanseFromID = nation.sectors[i].ID;
			SpaceMap.GetNeighbourStars(expanseFromID, starTempList);
			// Walks backwards so RemoveAt does not skip the element that shifts into the freed
			// slot.
			for (int j = starTempList.Count - 1; j >= 0; j--) {
				if (nation.IsInSector(starTempList[j].id) || blockedStars.Contains(SpaceMap.StarIdFromString(starTempList[j].id))) {
					starTempList.RemoveAt(j);
					continue;
				}
				Wormhole wh = SpaceMap.GetWormholeBetween(expanseFromID, starTempList[j].id);
				if (!JumpedWormholes.Has(wh)) {
					starTempList.RemoveAt(j);
					continue;
				}
			}
			if (starTempList.Count == 0)
				continue;
			// Puts the star whose position is nearest the map origin first.
			starTempList.Sort(new StarSystemComparer());
			fromSector = nation.sectors[i];
			return starTempList[0];
		}
		return null;
	}

	/// <summary>
	/// Scores every location, then sorts scores ascending while carrying the indices along, so the
	/// last slot is the best. For example, scores [5, -100, 12] give indices [1, 0, 2], and loc[2]
	/// is returned.
	/// </summary>
	private static SpaceLocation GetSuitableLocation(NationExpanse nation, StarSystem ss, UnitLocation locType) {
		int totalTypes = FillLocations(ss);

		if (locType == UnitLocation.Ground)
			for (int i = 0; i < totalTypes; i++)
				locScoreArray[i] = nation.GetGroundLocationScore(ss, i);
		else
			for (int i = 0; i < totalTypes; i++)
				locScoreArray[i] = nation.GetSpaceLocationScore(ss, i);
		Array.Sort(locScoreArray, locTempSortArray, 0, totalTypes);
		// A best score of -100 or below means no location in the star is usable.
		if (locScoreArray[totalTypes - 1] <= -100) {
			return null;
		}
		return ss.loc[locTempSortArray[totalTypes - 1]];
	}

	/// <summary>
	/// Rebuilds the scratch arrays for one star and returns its location count.
	/// </summary>
	private static int FillLocations(StarSystem ss) {
		List<SpaceLocation> locs = ss.loc;
		int totalTypes = locs.Count;

		tempLocToFleet.Clear();
		// Fleets are walked from the end and only the first one seen per location is kept, so the
		// fleet latest in the list wins a shared location.
		for (int i = (ss.fleets?.Count ?? 0) - 1; i >= 0; i--) {
			string loc = ss.fleets[i].GetSpaceLocationID(true);
			if (!tempLocToFleet.ContainsKey(loc))
				tempLocToFleet.Add(loc, ss.fleets[i]);
		}
		for (int i = 0; i < totalTypes; i++) {
			// Two-character ids starting with 'P' count as planets, with 'P1' mapping to slot 0.
			// For example, 'P3' fills entries 32 to 47.
			if (locs[i].id.Length == 2 && locs[i].id[0] == 'P') {
				int planetNum = locs[i].id[1] - '1';
				int count = SpaceLocationUtility.GetPlanetLocations(ss, locs[i], locTempResultArray);
				for (int j = 0; j < count; j++) {
					planetsTempLocations[j + planetNum * MaxLocationsPerPlanet] = locTempResultArray[j];
				}
				if (count < MaxLocationsPerPlanet)
					planetsTempLocations[count + planetNum * MaxLocationsPerPlanet] = -1;
			}
			locTempSortArray[i] = i;
			if (tempLocToFleet.TryGetValue(locs[i].id, out var f))
				locTempFleets[i] = f;
			else
				locTempFleets[i] = null;
		}
		return totalTypes;
	}

	

	/// <summary>
	/// Counts mining ships per material, indexed by the material's enum value, in the first five
	/// slots.
	/// </summary>
	internal static float[] CollectProductionData(SectorInfo sector) {
		ClearProductionArray(5);
		var fleets = sector.ss.fleets;
		for (int i = fleets.Count - 1; i >= 0; i--) {
			var ships = fleets[i].GetShipsList();
			for (int j = ships.Count - 1; j >= 0; j--) {
				eFactory factory = FactoryManager.GetFactoryFromShip(ships[j].shipID);
				if (factory == eFactory.num || !FactoryManager.IsMiningUnit(factory))
					continue;
				eWare mat = FactoryManager.GetFactoryMaterial(factory, 2);
				if (mat == eWare.num || !FactoryManager.IsMiningMaterial(mat))
					continue;
				// Only ships passing both the mining-unit and mining-material checks are counted.
				productionTempArray[(int)mat]++;
			}
		}
		return productionTempArray;
	}

	internal static float[] CollectRefiningData(SectorInfo sector) {
		ClearProductionArray(4);
		var fleets = sector.ss.fleets;
		for (int i = fleets.Count - 1; i >= 0; i--) {
			var ships = fleets[i].GetShipsList();
			for (int j = ships.Count - 1; j >= 0; j--) {
				eFactory factory = FactoryManager.GetFactoryFromShip(ships[j].shipID);
				if (factory == eFactory.num || !FactoryManager.IsRefiningUnit(factory))
					continue;
				// Refining factories map to slots by subtracting 5. GroundExpanseUnit.Upgrade adds
				// the same 5 back.
				productionTempArray[(int)factory - 5]++;
			}
		}
		return productionTempArray;
	}

	internal static float[] CollectStationData(SectorInfo sector) {
		ClearProductionArray(7);
		var fleets = sector.ss.fleets;
		for (int i = fleets.Count - 1; i >= 0; i--) {
			var ships = fleets[i].GetShipsList();
			for (int j = ships.Count - 1; j >= 0; j--) {
				eShip type = ships[j].shipID;
				if (type < eShip.station_A_capital || type > eShip.station_B_refinery_3)
					continue;
				// Both station styles fold into the same slot via (value - 1) mod 10. For example,
				// enum value 23 lands in slot 2, and results of 7 to 9 are ignored.
				int index = (int)type - 1;
				index %= MaxPlanetsInSector;
				if (index >= 7)
					continue;
				productionTempArray[index]++;
			}
		}
		return productionTempArray;
	}

	/// <summary>
	/// Zeroes the first totalProducts slots and sets the following ones, up to but not including
	/// the final slot, to float.MaxValue.
	/// </summary>
	private static void ClearProductionArray(int totalProducts) {
		for (int i = 0; i < totalProducts; i++)
			productionTempArray[i] = 0f;
		for (int i = totalProducts; i < productionTempArray.Length - 1; i++)
			productionTempArray[i] = float.MaxValue;
	}

	/// <summary>
	/// Resets only the clock and cycle count; the enabled flag, blocked stars and fleet id are
	/// kept.
	/// </summary>
	public static void Init() {
		Time = 0;
		totalCycles = 0;
	}

	public static string GetSaveString() {
		// Format is enabled|Time|blockedStars|nextFleetId.
		return (isEnabled ? "1" : "0") + "|" + Time.ToString() + "|" + blockedStars.ToString(60) + "|" + nextFleetId.ToString();
	}

	/// <summary>
	/// A single-field string changes nothing. Shorter strings leave the later fields untouched, and
	/// int.Parse throws on a malformed number.
	/// </summary>
	public static void LoadFromString(string s) {
		var d = s.Split('|');
		if (d.Length == 1)
			return;
		// Any value other than "0" enables the module.
		isEnabled = d[0] == "0"? false : true;
		Time = int.Parse(d[1]);
		// Derived from Time, so the next TimePassed does not replay cycles that were already
		// saved.
		totalCycles = Time / updateInterval;
		if (d.Length <= 2)
			return;
		blockedStars.FromString(d[2]);
		if (d.Length <= 3)
			return;
		nextFleetId = int.Parse(d[3]);
	}

	/// <summary>
	/// Only strictly smaller values replace the minimum while scanning downwards, so ties go to the
	/// highest index. For example, [2, 1, 1] returns 2, and all-MaxValue input returns 0.
	/// </summary>
	internal static int GetMinIndex(float[] arr, int count) {
		float min = float.MaxValue;
		int minIndex = 0;
		for (int i = count - 1; i >= 0; i--) {
			if (arr[i] >= min)
				continue;
			minIndex = i;
			min = arr[i];
		}
		return minIndex;
	}
}

/// <summary>
/// Orders stars by squared distance of their position from the origin, nearest first.
/// </summary>
class StarSystemComparer : IComparer<StarSystem> {
	public int Compare(StarSystem x, StarSystem y) {
		float a = x.GetPosition().sqrMagnitude;
		float b = y.GetPosition().sqrMagnitude;
		if (a > b)
			return 1;
		if (a < b)
			return -1;
		return 0;
	}
}

class ExpanseData {
	public readonly NationExpanse nation;

	public ExpanseData(NationExpanse nation) {
		this.nation = nation;
	}
}

class ExpanseUnit : ExpanseData {
	public readonly ExpanseModule.UnitType type;
	public readonly Fleet fleet;
	public readonly SectorInfo sector;
	/// <summary>
	/// SectorInfo.Upgrade sets this. Units are recreated by GatherSectorData each cycle, so it
	/// starts false.
	/// </summary>
	public bool cycleDone;

	public ExpanseUnit(NationExpanse nation, SectorInfo sector, Fleet fleet, ExpanseModule.UnitType type)
		: base(nation) {
		this.fleet = fleet;
		this.type = type;
		this.sector = sector;
	}

	public virtual bool Upgrade() => false;

	public virtual int GetExpanseRatio() => GetExpanseRatio(fleet);

	/// <summary>
	/// Handles only outposts and depots. The sector's counters rise at once, so later Can* checks
	/// in the same cycle see the new unit.
	/// </summary>
	public virtual void Build() {
		Random random = nation.GetRandom(sector, sector.units.Count * 7429997);
		if (type == ExpanseModule.UnitType.Outpost) {
			sector.totalOutposts++;
			sector.selfOutposts++;
			fleet.AddShips(eShip.outpost, 1, random.NextInt(1, 10000));
		}
		else if (type == ExpanseModule.UnitType.Depot) {
			sector.totalDepots++;
			sector.selfDepots++;
			fleet.AddShips(eShip.depot, 1, random.NextInt(1, 10000));
		}
	}

	/// <summary>
	/// Sums ship counts, halves the total and caps it at 5. For example, 7 ships give 3 and 12 give
	/// 5; a null ship list gives 0.
	/// </summary>
	public static int GetExpanseRatio(Fleet fleet) {
		var ships = fleet.GetShipsList();
		if (ships == null)
			return 0;
		int totalMass = 0;
		for (int i = 0; i < ships.Count; i++) {
			totalMass += ships[i].count;
		}
		return math.min(5, totalMass / 2);
	}
}

class GroundExpanseUnit : ExpanseUnit {
	/// <summary>
	/// Lower weights make a material look scarcer. For example, 3 units in slot 0 score 0.99,
	/// beating 2 units in slot 4, which score 2.
	/// </summary>
	private static readonly float[] mineWeights = new float[] { 0.33f, 0.33f, 1 / 2f, 1 / 2f, 1 / 1f };

	public GroundExpanseUnit(NationExpanse nation, SectorInfo sector, Fleet fleet, ExpanseModule.UnitType type)
		: base(nation, sector, fleet, type) { }

	/// <summary>
	/// On the 2nd and 8th own mine the fleet gets two upgrades and is then listed for sale. The
	/// listing must come last, because Upgrade refuses once the fleet is listed.
	/// </summary>
	public override void Build() {
		sector.totalMines++;
		sector.selfMines++;

		fleet.AddShips(eShip.station_G_habitat, 1, -1);
		fleet.AddShips(eShip.station_G_landing_hangar, 1, -1);
		if (SectorInfo.ShouldBeBuyable(this, sector.selfMines)) {
			//Main production
			Upgrade();
			//Refining
			Upgrade();
			StationsForSell.Add(fleet.GetID(), StationsForSell.CalculatePrice(fleet));
		}
	}

	/// <summary>
	/// Adds mines for the scarcest material until there are 4 mining units, then refineries until
	/// the fleet reaches size 8. The mine ship is found at that slot's offset from mine_gas_1.
	/// </summary>
	public override bool Upgrade() {
		if (StationsForSell.Contains(fleet.GetID()))
			return false;
		if (FactoryManager.CountMiningUnits(fleet) < 4) {
			var data = ExpanseModule.CollectProductionData(sector);
			for (int i = 0; i < 5; i++)
				data[i] *= mineWeights[i];
			int productionIndex = ExpanseModule.GetMinIndex(data, 5);
			fleet.AddShips((eShip)((int)eShip.mine_gas_1 + productionIndex), 1, -1);
			return true;
		}
		if (fleet.GetSize() < 8) {
			var data = ExpanseModule.CollectRefiningData(sector);
			int refiningIndex = ExpanseModule.GetMinIndex(data, 4);
			eShip refinery = FactoryManager.GetShipFromFactory((eFactory)refiningIndex + 5);
			fleet.AddShips(refinery, 1, -1);
			return true;
		}
		return false;
	}
}

class SpaceExpanseUnit : ExpanseUnit {
	private readonly eShip partsOffset;
	private const int builderOffset = 1;
	/// <summary>
	/// Enum distance between the A and B station part blocks.
	/// </summary>
	private const int styleOffset = (int)eShip.station_B_capital - (int)eShip.station_A_capital;

	/// <summary>
	/// Picks style A or B at random. If the fleet already has ships, the first ship's block
	/// overrides that pick so existing stations keep their style; results outside 0 or 1 leave the
	/// random pick. For example, station_A_capital + styleOffset + 2 divides to 1, giving B.
	/// </summary>
	public SpaceExpanseUnit(NationExpanse nation, SectorInfo sector, Fleet fleet, ExpanseModule.UnitType type)
		: base(nation, sector, fleet, type) {
		Random random = nation.GetRandom(sector, sector.units.Count * 7429997);
		bool builderA = random.NextInt(0, 2) == 0;
		int styleIndex = (int)eShip.station_A_capital;
		styleIndex += styleOffset * (builderA ? 0 : 1);
		partsOffset = (eShip)styleIndex;

		if (fleet == null)
			return;
		var ships = fleet.GetShipsList();
		if (ships == null || ships.Count == 0)
			return;
		int _partsOffset = (int)ships[0].shipID - (int)eShip.station_A_capital;
		_partsOffset /= styleOffset;
		if (_partsOffset < 0)
			return;
		if (_partsOffset > 1)
			return;
		eShip _newOffset = eShip.station_A_capital + styleOffset * _partsOffset;
		if (partsOffset != _newOffset) {
			partsOffset = _newOffset;
		}
	}

	/// <summary>
	/// Even-numbered own stations get two upgrades and are put up for sale. The others become ship
	/// shops stocked with all ships.
	/// </summary>
	public override void Build() {
		sector.totalStations++;
		sector.selfStations++;
		fleet.AddShips(partsOffset + 8, 1, -1);
		fleet.AddShips(partsOffset + 9, 1, -1);
		if (SectorInfo.ShouldBeBuyable(this, sector.selfStations)) {
			//Main production
			Upgrade();
			//Refining
			Upgrade();
			StationsForSell.Add(fleet.GetID(), StationsForSell.CalculatePrice(fleet));
		} else {
			ShipShop shop = ShopManager.AddShipShop(fleet.GetID());
			shop.AddAllNonPremiumShips();
			shop.AddAllPremiumShips();
		}
	}
	
	private static readonly float[] weights = new float[] { 1f, 1f, 3f, 3f, 2, 4, 2 };
	/// <summary>
	/// A fleet listed for sale, or one above size 8, gets no more parts. Otherwise the part for the
	/// slot with the lowest weighted count is added.
	/// </summary>
	public override bool Upgrade() {
		if (StationsForSell.Contains(fleet.GetID()))
			return false;
		if (fleet.GetSize() > 8)
			return false;
		var data = ExpanseModule.CollectStationData(sector);
		for (int i = 0; i < 7; i++) {
			data[i] *= weights[i];
		}
		int index = ExpanseModule.GetMinIndex(data, 7);
		fleet.AddShips(partsOffset + 1 + index, 1, -1);
		return true;
	}
}

class SectorInfo : ExpanseData {
	public readonly string ID;
	public readonly StarSystem ss;
	public List<ExpanseUnit> units = new List<ExpanseUnit>();
	public int expanseRatio;
	public bool cycleDone;
	/// <summary>
	/// Set when any unit upgrade succeeds this cycle. SettlementPhase(true) settles a target anyway
	/// only if this stays false.
	/// </summary>
	public bool anyActionTaken;

	public int totalMines, totalOutposts, totalDepots, totalStations;
	public int selfMines, selfOutposts, selfDepots, selfStations;

	private const int minesPerOutpost = 3;

	public SectorInfo(NationExpanse nation, StarSystem starSystem) : base(nation) {
		ID = starSystem.id;
		ss = starSystem;
	}

	public void Upgrade() {
		for (int i = 0; i < units.Count; i++) {
			if (units[i].cycleDone)
				continue;
			anyActionTaken |= units[i].Upgrade();
			units[i].cycleDone = true;
		}
	}

	/// <summary>
	/// Needs an outpost, and the first mine is always allowed. After that, the sum of the mine
	/// units' ratios must reach selfMines * 3: two mines with ratios 3 and 4 give 7 &gt;= 6, so a
	/// mine is allowed.
	/// </summary>
	public bool CanBuildMine() {
		if ((nation.allowedUnits & ExpanseModule.UnitType.Mine) == 0)
			return false;
		if (totalMines >= nation.maxMines)
			return false;
		if (totalOutposts == 0)
			return false;
		if (totalMines == 0)
			return true;
		if (selfMines / 3 >= totalOutposts)
			return false;
		int sectorRatio = 0;
		for (int i = 0; i < units.Count; i++)
			if (units[i].type == ExpanseModule.UnitType.Mine)
				sectorRatio += units[i].GetExpanseRatio();
		return sectorRatio >= selfMines * 3;
	}

	/// <summary>
	/// The first outpost is free. With mines allowed, another needs three mines per outpost (1
	/// outpost needs 3 mines); otherwise it needs two depots per outpost.
	/// </summary>
	public bool CanBuildOutpost() {
		if ((nation.allowedUnits & ExpanseModule.UnitType.Outpost) == 0)
			return false;
		if (totalOutposts >= nation.maxOutposts)
			return false;
		if (totalOutposts == 0)
			return true;
		if (nation.allowedUnits.HasFlag(ExpanseModule.UnitType.Mine))
			return totalMines / 3 >= totalOutposts;
		return totalDepots >= totalOutposts * 2;
	}

	/// <summary>
	/// Allows up to two depots per outpost once an outpost exists.
	/// </summary>
	public bool CanBuildDepot() {
		if ((nation.allowedUnits & ExpanseModule.UnitType.Depot) == 0)
			return false;
		if (totalDepots >= nation.maxDepots)
			return false;
		if (totalOutposts == 0)
			return false;
		if (totalDepots == 0)
			return true;
		return totalDepots < totalOutposts * 2;
	}

	/// <summary>
	/// Needs an outpost and two mines. With no own stations the ratio test 0 &gt;= 0 passes.
	/// </summary>
	public bool CanBuildStation() {
		if ((nation.allowedUnits & ExpanseModule.UnitType.Station) == 0)
			return false;
		if (totalStations >= nation.maxStations)
			return false;
		if (totalOutposts < 1)
			return false;
		if (totalMines < 2)
			return false;
		int sectorRatio = 0;
		for (int i = 0; i < units.Count; i++)
			if (units[i].type == ExpanseModule.UnitType.Station)
				sectorRatio += units[i].GetExpanseRatio();
		return sectorRatio >= selfStations * 4;
	}

	/// <summary>
	/// True for each even-numbered own station and for the 2nd and 8th own mine. Outposts and
	/// depots never qualify.
	/// </summary>
	public static bool ShouldBeBuyable(ExpanseUnit unit, int selfCount) {
		if (unit.type == ExpanseModule.UnitType.Station && selfCount % 2 == 0)
			return true;
		if (unit.type == ExpanseModule.UnitType.Mine)
			if (selfCount == 2 || selfCount == 8)
				return true;
		return false;
	}

	public void BeginCycle() {
		anyActionTaken = false;
		cycleDone = false;
		GatherSectorData();
	}

	/// <summary>
	/// Replays the per-type counting in unit order so each unit gets the same sale decision it got
	/// when built. Only missing listings for non-player fleets are added.
	/// </summary>
	public void ValidateBuyableUnits() {
		int selfStationCount = 0, selfMineCount = 0;
		int selfTargetCount = 0;
		for (int i = 0; i < units.Count; i++) {
			ExpanseUnit unit = units[i];
			if (unit.type == ExpanseModule.UnitType.Station) {
				selfStationCount++;
				selfTargetCount = selfStationCount;
			}
			else if (unit.type == ExpanseModule.UnitType.Mine) {
				selfMineCount++;
				selfTargetCount = selfMineCount;
			}
			if (!unit.fleet.IsPlayerFleet() && ShouldBeBuyable(unit, selfTargetCount) && !StationsForSell.Contains(unit.fleet.GetID()))
				StationsForSell.Add(unit.fleet.GetID(), StationsForSell.CalculatePrice(unit.fleet));
		}
	}

	/// <summary>
	/// Rebuilds the counts from live fleets. Every fleet of this nation adds to the totals and the
	/// ratio, but only self-spawned non-player fleets become units.
	/// </summary>
	private void GatherSectorData() {
		Clear();

		var sectorFleets = SpaceMap.GetStarSystem(ID).fleets;
		if (sectorFleets == null)
			return;
		for (int i = 0; i < sectorFleets.Count; i++) {
			Fleet fleet = sectorFleets[i];
			if (fleet.GetNation() != nation.nation)
				continue;

			int expanseModifier = 1;
			eFleetType type = fleet.GetFleetType();
			bool selfFleet = IsSelfFleet(fleet);
			bool javaSafe = !fleet.IsPlayerFleet();
			if (type == eFleetType.outpost) {
				totalOutposts++;
				if (selfFleet) {
					selfOutposts++;
					if (javaSafe)
						units.Add(new ExpanseUnit(nation, this, fleet, ExpanseModule.UnitType.Outpost));
				}
				expanseModifier = 2;
			}
			else if (type == eFleetType.station_A || type == eFleetType.station_B) {
				totalStations++;
				if (selfFleet) {
					selfStations++;
					if (javaSafe)
						units.Add(new SpaceExpanseUnit(nation, this, fleet, ExpanseModule.UnitType.Station));
				}
				expanseModifier = 3;
			}
			else if (type == eFleetType.station_G) {
				totalMines++;
				if (selfFleet) {
					selfMines++;
					if (javaSafe)
						units.Add(new GroundExpanseUnit(nation, this, fleet, ExpanseModule.UnitType.Mine));
				}
				expanseModifier = 1;
			}
			else if (type == eFleetType.depot) {
				totalDepots++;
				if (selfFleet) {
					selfDepots++;
					if (javaSafe)
						units.Add(new ExpanseUnit(nation, this, fleet, ExpanseModule.UnitType.Depot));
				}
				expanseModifier = 1;
			}
			// The fleet's ratio is weighted 2 for outposts, 3 for stations and 1 otherwise. Flat
			// counts are added afterwards: an outpost of 4 ships gives 2 * 2 + 2 = 6.
			expanseRatio += ExpanseUnit.GetExpanseRatio(fleet) * expanseModifier;
		}
		expanseRatio += totalMines + (totalOutposts * 2) + (totalStations * 3);
	}

	private void Clear() {
		expanseRatio = 0;
		selfMines = totalMines = 0;
		selfOutposts = totalOutposts = 0;
		selfStations = totalStations = 0;
		selfDepots = totalDepots = 0;
		units.Clear();
	}

	/// <summary>
	/// Matches the prefix anywhere in the ID, not only at its start.
	/// </summary>
	public static bool IsSelfFleet(Fleet f) => f.GetID().IndexOf(ExpanseModule.IDPrefix) != -1;
}
