/*
 * Drives the base hangar view. One instance spawns a 3D copy of the selected owned ship at the
 * docking position, links it to its PlayerShip record, and shows its name, state and status icon.
 * The selection is pIndex, an index into Player's plane list, and the next, previous and
 * ready-to-fly browsing stops only on planes docked in the current fleet. The spawned object, its
 * PlaneBody and CargoHold, the record and the instance itself are kept in statics. Static entry
 * points such as LoadPlane and PrintState therefore need Start to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerShipsInBase : MonoBehaviour {
	public Transform hangarPos;
	
	public TextMesh tm, tmDetails, tmState;
	public Renderer stateIcon;
	public GameObject buttonInfo;
	public TextMesh shipNum;
	public IAP_click_Purchase iapPrice;
	
	public static GameObject currentShip;
	
	int pIndex;
	
	public static PlayerShip playerPlane;
	public static PlaneBody planeBody;
	public static PlayerShipsInBase instance;
	public static CargoHold cargoHold;
	
	public IEnumerator Start() {
		instance = this;
		
		//potrzebne aby zaladowal sie skin i wszystkie decale
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		// With no docked position, the camera, shadow and ship all fall back to the world origin
		// and identity rotation.
		hangarPos = DockingTrigger.GetDockedPos();
		BaseCamera.SetPosition(hangarPos != null ? hangarPos.position : Vector3.zero);
		PlaneShadowHangar.SetPosition(hangarPos != null ? hangarPos.position : Vector3.zero, hangarPos != null ? hangarPos.rotation : Quaternion.identity);
		pIndex = Player.GetDefaultPlaneIndex();
		LoadPlayerPlane();
	}
	
	public static void LoadPlane(PlayerShip pp) {
		int c = Player.GetPlanesCount();
		// Scans from the last plane down and matches by reference. A record that is not in the
		// player's list loads nothing.
		while (c-- > 0) {
			if (Player.GetPlayerPlane(c) == pp) {
				LoadPlane(c);
				return;
			}
		}
	}
	
	public static void LoadPlane(int i) {
		instance.pIndex = i;
		instance.LoadPlayerPlane();
	}
	
	public int GetCurrentShipIndex() {
		return pIndex;
	}
	
	public int GetCurrentShipIndexInFleet() {
		// Counts the planes before pIndex that are docked in the current fleet, giving the
		// position shown in shipNum. Example: planes in fleets A, B, A with pIndex 2 and current
		// fleet A return 1, shown as 2/N.
		int r = 0;
		for (int i = 0; i < Player.GetPlanesCount(); i++) {
			if (pIndex == i) {
				return r;
			}
			if (Player.GetPlayerPlane(i).dockFleetID == Player.GetDockFleetID()) {
				r++;
			}
		}
		Debug.LogError("GetCurrentShipIndexInFleet - nie znalazł pIndex?");
		return r;
	}
	
	public static void RefreshPlayerPlane(bool checkExisting = false) {
		if (instance == null) {
			return;
		}
		if (checkExisting) {
			// The selection is replaced when it is out of range or its plane is no longer docked
			// in the current fleet.
			if (instance.pIndex < 0 || instance.pIndex >= Player.GetPlanesCount() || Player.GetPlayerPlane(instance.pIndex).dockFleetID != Player.GetDockFleetID()) {
				instance.ShowNextPlane();
				return;
			}
		}
		instance.LoadPlayerPlane();
	}
	
	public void LoadShopShip(ePlayerShip shipID) {
		if (currentShip != null) {
			Destroy(currentShip);
		}
		// Shop preview: uses a fresh record from Player.CreatePlayerPlane, without the upgrade and
		// saved-data steps that LoadPlayerPlane applies.
		playerPlane = Player.CreatePlayerPlane((eShip)shipID, Player.GetDockFleetID());
		currentShip = Instantiate(ShipsManager.GetPrefab((eShip)shipID, true), hangarPos != null ? hangarPos.position : Vector3.zero, hangarPos != null ? hangarPos.rotation : Quaternion.identity);
		cargoHold = currentShip.GetComponent<CargoHold>();
		planeBody = currentShip.GetComponent<PlaneBody>();
		planeBody.SetPlayerPlane(playerPlane);
		BaseCamera.UpdateViewParams();
	}
	
	void OnPrepareScreenshot() {
		Debug.Log("FleetWindow OnPrepareScreenshot");
		if (shipNum.gameObject.activeSelf) {	//do innego windowa sie czołgało
			LoadPlayerPlane();
		}
	}
	
	public void LoadPlayerPlane() {
		shipNum.text = (GetCurrentShipIndexInFleet() + 1).ToString() + "/" + Player.GetShipsNumInCurrentFleet().ToString();
		// Only one hangar ship exists at a time, so the previous one is destroyed before the new
		// one is spawned.
		if (currentShip != null) {
			Destroy(currentShip);
		}
		playerPlane = Player.GetPlayerPlane(pIndex);
		if (playerPlane == null) {
			return;
		}
		currentShip = Instantiate(playerPlane.GetPrefab(), hangarPos != null ? hangarPos.position : Vector3.zero, hangarPos != null ? hangarPos.rotation : Quaternion.identity);
		cargoHold = currentShip.GetComponent<CargoHold>();
		planeBody = currentShip.GetComponent<PlaneBody>();
		planeBody.SetPlayerPlane(playerPlane);
		// Upgrades are applied to the body before the record's saved HP, cargo, hardpoints and
		// ammo.
		planeBody.ApplyUpgrades();
		playerPlane.ApplyDataToPlaneBody(planeBody);
		PrintName();
		BaseCamera.UpdateViewParams();
		StartCoroutine(SetHPLater());
	}
	
	IEnumerator SetHPLater() {
		// Waits one frame so the saved HP is set again after the new ship's own Start methods have
		// run.
		yield return null;
		currentShip.GetComponent<Hull>().SetHP(playerPlane.HP);
	}
	
	public void ShowNextPlane() {
		pIndex = (pIndex + 1) % Player.GetPlanesCount();

		int sanityCounter = 0;
		while (Player.GetPlayerPlane(pIndex).dockFleetID != Player.GetDockFleetID()) {
			pIndex = (pIndex + 1) % Player.GetPlanesCount();
			// Gives up after about 5000 steps, leaving the previous ship displayed while pIndex
			// has moved.
			if (sanityCounter++ > 5000) {
				return;
			}
		}
		LoadPlayerPlane();
	}
	
	public void ShowPrewPlane() {
		if (pIndex > 0) {
			pIndex--;
		} else {
			pIndex = Player.GetPlanesCount() - 1;
		}

		int sanityCounter = 0;
		while (Player.GetPlayerPlane(pIndex).dockFleetID != Player.GetDockFleetID()) {
			if (pIndex > 0) {
				pIndex--;
			} else {
				pIndex = Player.GetPlanesCount() - 1;
			}
			if (sanityCounter++ > 5000) {
				return;
			}
		}
		LoadPlayerPlane();
	}
	
	public void ShowNextReadyToFlyPlane(int dir) {
		// Moves dir steps at a time, at most once per plane, and loads the first plane in the
		// current fleet with state 1. If none qualifies, nothing loads and pIndex stays where the
		// scan ended.
		for (int i = 0; i < Player.GetPlanesCount(); i++) {
			pIndex += dir;
			if (pIndex >= Player.GetPlanesCount()) {
				pIndex = 0;
			} else if (pIndex < 0) {
				pIndex = Player.GetPlanesCount() - 1;
			}
			if (Player.GetPlayerPlane(pIndex).dockFleetID == Player.GetDockFleetID()) {
				if (Player.GetPlayerPlane(pIndex).state == 1) {
					LoadPlayerPlane();
					return;
				}
			}
		}
	}
	
	public void ChangePlaneState() {
		playerPlane.ChangeState();
		PrintName();
	}
	
	public void SaveGameNow() {
		DevLog.Log("Game: SaveGameNow->Save");
		Player.Save();
	}
	
	public static void PrintState() {
		instance.PrintName();
	}
	
	void PrintName() {
		if (!tm) {
			return;
		}
		
		PrintName(tm, tmDetails);

		if (playerPlane.state == 0) {
			tmState.text = Trl.Get("tShipState_Stay");
			int dPrice = DockingPayment.GetPricePer4Hours(playerPlane);
			if (dPrice > 0) {
				tmState.text += "\n" + Trl.Get("tDockingFee") + ": <color=#FFD33B>" + dPrice + Trl.credits_letter + "</color>/4h";
			}
		} else {
			tmState.text = "<color=#AAFFAA>" + Trl.Get("tShipState_Fly") + "</color>";
		}
		if (tmState.gameObject.activeInHierarchy) {
			tmState.gameObject.SendMessage("TextChanged");
		}

		// The icon column shows the most urgent need: damage 0.75, then reload 0.5, then refuel
		// 0.25. The row is 0.5 for parked ships and 0 for flying ones.
		float u = 0;	//0 - wszystkie dobrze
		if (playerPlane.IsDamaged()) {
			u = 0.75f;
		} else if (playerPlane.NeedReload()) {
			u = 0.5f;
		} else if (playerPlane.NeedRefuel()) {
			u = 0.25f;
		}
		switch (playerPlane.state) {
			case 0: stateIcon.material.SetTextureOffset("_MainTex", new Vector2(u, 0.5f)); break;
			case 1: stateIcon.material.SetTextureOffset("_MainTex", new Vector2(u, 0)); break;
		}
	}
	
	public void PrintName(TextMesh tm1, TextMesh tm2) {
		tm1.text = planeBody.GetPlaneName();
		tm2.text = planeBody.GetShipTypeName();
		if (tm2.gameObject.activeInHierarchy) {
			tm2.gameObject.SendMessage("TextChanged");
		}
	}
	
	public void Update() {
		// Controller browsing runs only while the name text is visible and HaveUIInputFromJoystick
		// reports false.
		if (tm != null && tm.gameObject.activeInHierarchy && !ControllerInput.HaveUIInputFromJoystick()) {
			if (ControllerInput.GetUIActionPrev()) {
				ShowPrewPlane();
			}
			if (ControllerInput.GetUIActionNext()) {
				ShowNextPlane();
			}
		}
	}
}
