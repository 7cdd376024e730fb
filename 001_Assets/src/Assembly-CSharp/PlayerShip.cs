/*
 * Holds one owned ship's persistent record: hull type, docked fleet, upgrade levels, colours, fly
 * or stay state, cargo, hardpoints, HP, fuel, ammo and three combat settings.
 * Save_Ammo_HP_Hardpoints copies live values off a spawned PlaneBody, and ApplyDataToPlaneBody
 * pushes them onto a new one. GetSaveString and LoadFromString convert the record to and from one
 * '|'-separated string. Prefabs are looked up through ShipsManager by shipID, and repair and
 * reload prices come from the stored HP and ammo.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class PlayerShip {
	string name = "", nameShort = "";
	
	public eShip shipID;

	public string dockFleetID;
	int[] upgrades;
	public PlaneColorSetup colorSetup;
	/// <summary>
	/// 1 means the ship flies with the player and 0 means it stays parked. CanFly, IsReadyToFly and
	/// ChangeState rely on these two values.
	/// </summary>
	public int state = 1;
	public string cargoSaveString = "";
	public string hardPointSaveString = "";
	public int HP;
	public int missingFuel;
	int[] missingAmmo;
	int[] missileType;
	[HideInInspector]
	public ApplyColors applyColors;
	
	[HideInInspector]
	public int attackFighters = -1;
	[HideInInspector]
	public int attackCapitalShips = -1;
	[HideInInspector]
	public int useProjectiles = -1;
	
	/// <summary>
	/// Single-entry cache for the static name lookups. Repeated calls with the same ID reuse the
	/// prefab, while alternating IDs reload it each time.
	/// </summary>
	static string cachedPrefabID = "";
	static GameObject cachedPrefab = null;
	static GameObject GetCachedPrefab(string prefabID) {
		if (cachedPrefabID != prefabID) {
			cachedPrefab = ShipsManager.GetPrefab(ShipsManager.GetShipID(prefabID), true);
			cachedPrefabID = prefabID;
		}
		return cachedPrefab;
	}
	public static string GetName(string prefabID) {
		return GetCachedPrefab(prefabID).GetComponent<PlaneBody>().GetPlaneName();
	}
	public static string GetNameShort(string prefabID) {
		return GetCachedPrefab(prefabID).GetComponent<PlaneBody>().GetPlaneNameShort();
	}
	
	public bool CanFly() {
		return state == 1;
	}
	
	public void SetPrefabID(string prefabID) {
		shipID = ShipsManager.GetShipID(prefabID);
	}
	
	public string GetPrefabID() {
		return ShipsManager.GetPrefab(shipID, true).name;
	}
	
	public GameObject GetPrefab() {
		return ShipsManager.GetPrefab(shipID, true);
	}
	
	public string GetName() {
		if (name == "") {
			name = GetPrefab().GetComponent<PlaneBody>().GetPlaneName();
		}
		return name;
	}
	
	public string GetNameShort() {
		if (nameShort == "") {
			nameShort = GetPrefab().GetComponent<PlaneBody>().GetPlaneNameShort();
		}
		return nameShort;
	}
	
	public void InitHP() {
		HP = GetPrefab().GetComponent<Hull>().maxHP;
	}
	
	public void InitUpgrades() {
		upgrades = new int[9];
		for (int i = 0; i < upgrades.Length; i++) {
			upgrades[i] = 0;
		}
	}
	
	public int GetUpgrade(eShipParam i) {
		if (upgrades == null) {
			return 0;
		}
		return upgrades[(int)i];
	}

	/// <summary>
	/// Level is 1 plus every upgrade step. With nine slots each capped at 3 by CanUpgrade, a fully
	/// upgraded ship reaches 1 + 9 * 3 = 28.
	/// </summary>
	public int GetLevel() {
		if (upgrades == null) {
			return 1;
		}
		int level = 1;
		for (int i = 0; i < 9; i++) {
			level += GetUpgrade((eShipParam)i);
		}
		return level;
	}
	
	public bool HasAnyUpgrade() {
		if (upgrades == null) {
			return false;
		}
		for (int i = 0; i < 9; i++) {
			if (GetUpgrade((eShipParam)i) > 0) {
				return true;
			}
		}
		return false;
	}
	
	public void AddUpgrade(eShipParam i) {
		if (upgrades == null) {
			InitUpgrades();
		}
		if (CanUpgrade(i)) {
			upgrades[(int)i]++;
		}
	}
	
	public bool CanUpgrade(eShipParam i) {
		if (upgrades == null) {
			return true;
		}
		return GetUpgrade(i) < 3;
	}
	
	public string GetPlaneName() {
		return GetPrefab().GetComponent<PlaneBody>().GetPlaneName();
	}

	/// <summary>
	/// Resets the cargo string to the prefab's default hold contents, or to empty when the prefab
	/// has no CargoHold.
	/// </summary>
	public void FixCargoSaveString() {
		var ch = GetPrefab().GetComponent<CargoHold>();
		if (ch != null) {
			cargoSaveString = ch.GetSaveString();
		} else {
			cargoSaveString = "";
		}
	}
	
	public void Save_Ammo_HP_Hardpoints(PlaneBody pb) {
		// Stored HP is never below 1, even for a hull at 0.
		HP = Mathf.Max(pb.GetComponent<Hull>().GetHP(), 1);

		var ct = pb.GetComponent<CargoHold>();
		if (ct != null) {
			cargoSaveString = ct.GetSaveString();
		} else {
			cargoSaveString = "";
		}

		var weapons = pb.weapons;
		if (weapons != null) {
			hardPointSaveString = weapons.GetHardPointsSaveString();
		} else {
			// With no weapons, the hardpoint string becomes "0" and both ammo arrays are cleared.
			// ApplyDataToPlaneBody and GetSaveString read this as no saved ammo.
			hardPointSaveString = "0";
			missingAmmo = null;
			missileType = null;
			return;
		}
		missingAmmo = new int[weapons.GetCannonsCount()];
		missileType = new int[weapons.GetCannonsCount()];
		
		for (int i = 0; i < missingAmmo.Length; i++) {
			var cannon = weapons.GetCannon(i);
			if (cannon == null) {
				continue;
			}
			missingAmmo[i] = cannon.GetMissingAmmo();
			missileType[i] = cannon.GetMissileType();
		}
	}
	
	public void ApplyDataToPlaneBody(PlaneBody pb) {
		pb.GetComponent<Hull>().SetHP(HP);

		var ct = pb.GetComponent<CargoHold>();
		if (ct != null) {
			ct.LoadFromString(cargoSaveString);
		}
		
		var weapons = pb.weapons;
		// With no saved ammo the hardpoint string is not loaded either. Only in a Social campaign
		// is a default cannon attached, if the ship has none.
		if (missingAmmo == null || missileType == null) {
			if (weapons != null && Campaign.Current != null && Campaign.Current.type == Campaign.Type.Social) {
				weapons.AttachDefaultCannonIfNoCannons();
			}
			return;
		}
		
		if (weapons == null) {
			return;
		}
		// Hardpoints are loaded first so the cannons exist before ammo is restored. n limits the
		// loop to whichever is shorter: the saved arrays or the cannons now fitted.
		weapons.LoadHardPointsFromString(hardPointSaveString);
		int n = Mathf.Min(missingAmmo.Length, weapons.GetCannonsCount());
		for (int i = 0; i < n; i++) {
			var cannon = weapons.GetCannon(i);
			if (cannon == null) {
				continue;
			}
			cannon.SetMissingAmmo(missingAmmo[i]);
			cannon.SetMissileType(missileType[i]);
		}
		// Energetic cannons get the body's base shoot time plus the shootTime upgrade level; for
		// example, base 4 with level 2 gives 6.
		int shootTimeUpgrade = GetUpgrade(eShipParam.shootTime);
		for (int i = 0; i < weapons.GetCannonsCount(); i++) {
			var cannon = weapons.GetCannon(i);
			if (cannon == null || !cannon.IsEnergetic()) {
				continue;
			}
			cannon.SetShootTime(pb.shootTime + shootTimeUpgrade);
		}
	}
	
	public int GetMissingFuel() {
		return missingFuel;
	}
	
	public bool FinishRepair() {
		int maxHP = GetMaxHP();
		if (HP >= maxHP) {
			return false;
		}
		HP = maxHP;
		return true;
	}
	
	public int GetRepairCost() {
		int maxHp = GetMaxHP();
		if (HP >= maxHp) {
			return 0;
		} else {
			// The cost is 3 per missing HP, then the skill modifier, then a cut to two thirds when
			// docked on the player's fleet, never below 1. Example: max 120 and HP 100 give 60,
			// then 40 if docked and the skill leaves it unchanged.
			int c = (maxHp - HP) * 3;
			c = Skills.ModifyRepairPrice(c);
			if (Player.IsDockedOnPlayerFleet()) {
				return Mathf.Max(1, c * 2 / 3);
			}
			return Mathf.Max(1, c);
		}
	}
	
	public string GetSaveString() {
		// Field order is shipID, dockFleetID, an upgrade flag with nine levels if set, colours or
		// 0, state, cargo, hardpoints, HP, missing fuel, an ammo count with that many missing-ammo
		// and then missile-type values, and finally the three combat settings. Embedded strings
		// must not contain '|', because LoadFromString splits on it.
		string result = (int)shipID + "|" + dockFleetID + "|";
		
		if (upgrades == null) {
			result += "0|";
		} else {
			result += "1|";
			for (int i = 0; i < 9; i++) {
				result += upgrades[i] + "|";
			}
		}
		
		if (colorSetup != null) {
			result += colorSetup.GetSaveString() + "|";
		} else {
			result += "0|";
		}
		
		result += state + "|";
		result += cargoSaveString + "|";
		result += hardPointSaveString + "|";
		result += HP + "|";
		result += missingFuel + "|";
		
		// Count 0 is written whenever either ammo array is missing or empty.
		if (missingAmmo == null || missileType == null || missingAmmo.Length < 1) {
			result += "0|";
		} else {
			result += missingAmmo.Length + "|";
			foreach (int x in missingAmmo) {
				result += x + "|";
			}
			foreach (int x in missileType) {
				result += x + "|";
			}
		}
		
		result += attackFighters + "|";
		result += attackCapitalShips + "|";
		result += useProjectiles + "|";
		return result;
	}
	
	public void LoadFromString(string s) {
		string[] a = s.Split('|');
		shipID = (eShip)int.Parse(a[0]);
		dockFleetID = a[1];

		//upgrades
		int upgradesExists = int.Parse(a[2]);
		int c = 3;
		if (upgradesExists > 0) {
			upgrades = new int[9];
			for (int i = 0; i < 9; i++) {
				upgrades[i] = int.Parse(a[c++]);
			}
		}

		//colorSetup
		string cs = a[c++];
		if (cs != "0") {
			colorSetup = new PlaneColorSetup(null);
			colorSetup.LoadFromString(cs);
		} else {
			colorSetup = null;
		}
		
		state = int.Parse(a[c++]);
		cargoSaveString = a[c++];
		hardPointSaveString = a[c++];
		
		HP = int.Parse(a[c++]);
		if (HP < 5) {
			HP = 5;
		}
		
		missingFuel = int.Parse(a[c++]);
		// The variable is reused for the ammo slot count written by GetSaveString. Both arrays get
		// that many entries, read as missing ammo first and then missile types.
		upgradesExists = int.Parse(a[c++]);
		missingAmmo = new int[upgradesExists];
		missileType = new int[upgradesExists];
		
		for (int i = 0; i < upgradesExists; i++) {
			missingAmmo[i] = int.Parse(a[c++]);
		}
		for (int i = 0; i < upgradesExists; i++) {
			missileType[i] = int.Parse(a[c++]);
		}
		
		// The three combat settings are optional. A string that ends before them, or has an empty
		// field, keeps the current values, which default to -1.
		if (c < a.Length && a[c].Length > 0) int.TryParse(a[c++], out attackFighters);
		if (c < a.Length && a[c].Length > 0) int.TryParse(a[c++], out attackCapitalShips);
		if (c < a.Length && a[c].Length > 0) int.TryParse(a[c++], out useProjectiles);
	}
	
	int GetMaxHP() {
		// Each HP upgrade level adds 20; for example, 100 base with level 3 gives 160.
		return GetPrefab().GetComponent<Hull>().maxHP + GetUpgrade(eShipParam.HP) * 20;
	}
	
	public bool IsDamaged() {
		return HP < GetMaxHP();
	}
	
	public bool IsReadyToFly() {
		return state == 1;
	}

	public void Jump() {
		dockFleetID = "";
	}
	
	public void DockToFleet(string fID) {
		dockFleetID = fID;
	}
	
	public void ChangeState() {
		var fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
		// Parking needs an existing fleet that is not a jump gate. Otherwise the player is told
		// and the ship is forced back to flying.
		if (fleet == null || fleet.GetFleetType() == eFleetType.jumpGate) {
			Dialogue.Show("tD_NoParking", null);
			state = 1;
			return;
		}
		// Toggles between 0 and 1; any other value is left unchanged.
		switch (state) {
			case 0: state = 1; break;
			case 1: state = 0; break;
		}
	}
	
	public void ReloadAll() {
		if (missingAmmo == null || missingAmmo.Length < 1) {
			return;
		}
		for (int i = 0; i < missingAmmo.Length; i++) {
			missingAmmo[i] = 0;
		}
	}
	
	public int GetFullReloadPrice() {
		if (missingAmmo == null || missingAmmo.Length < 1) {
			return 0;
		}
		int result = 0;
		for (int i = 0; i < missingAmmo.Length; i++) {
			// Each slot costs its missile price times its missing count. When docked on the
			// player's fleet, totals above 2 are cut to two thirds with integer division; for
			// example, 10 becomes 6.
			result += (int)(AmmoShop.GetMissilePrice((eMissile)missileType[i]) * missingAmmo[i]);
		}
		if (Player.IsDockedOnPlayerFleet() && result > 2) {
			return result * 2 / 3;
		}
		return result;
	}
	
	public bool NeedReload() {
		if (missingAmmo == null || missingAmmo.Length < 1) {
			return false;
		}
		for (int i = 0; i < missingAmmo.Length; i++) {
			if (missingAmmo[i] > 0) {
				return true;
			}
		}
		return false;
	}
	
	public bool NeedRefuel() {
		// Refuel is flagged only when more than 50 fuel is missing.
		return missingFuel > 50;
	}
}
