/*
 * Each time the shop is enabled, it lists one ammo tag for every missile in the same group as the
 * loaded missile of the cannon given to SetCannon. A tag's price is the cost of a full magazine of
 * that missile minus the value of the rounds already loaded. Reload takes payment, switches the
 * cannon's missile type, refills it, saves the plane and closes the window through the close
 * button. SetCannon must run before the shop is enabled, and Awake must have set the instance
 * before Reload is called.
 */
using UnityEngine;

public class AmmoShop : MonoBehaviour {
	static Cannon cannon;
	public GameObject closeButton;
	public MissileTag prefab;

	GameObject tags;
	static AmmoShop instance;

	void Awake() {
		instance = this;
	}

	public static void SetCannon(Cannon c) {
		cannon = c;
	}

	void OnEnable () {
		Rebuild();
	}

	void Rebuild() {
		Missile m = Missile.Get(cannon.missileType);
		Debug.Log("Rebuild: " + cannon.missileType.ToString());
		// This is the loaded rounds times the modified unit price, truncated; for example, price
		// 10 with 7 rounds gives 70.
		int loadedMissilesValue = (int)(GetMissilePrice(m) * cannon.GetAmmo());

		eMissileGroup group = m.group;

		if(tags != null) Destroy(tags);
		tags = new GameObject();
		tags.transform.parent = transform;
		tags.transform.localPosition = Vector3.zero;
		tags.name = "CANNON TAGS";
		prefab.gameObject.SetActive(false);

		Missile[] arr = Missile.GetMissilesByGroup(group);
		float y = 0;
		foreach(Missile mis in arr) {
			if(mis == null) continue;
			// Tags stack downward, each offset by the scaled height of the tags above it.
			y -= CreateTag(y, mis, loadedMissilesValue);
		}

		ControllerSelectionWindow csw = gameObject.GetComponentInParent<ControllerSelectionWindow>();
		if(csw != null) csw.OnChangedContents();
	}

	float CreateTag(float y, Missile m, int loadedMissilesValue) {
		GameObject inst = Instantiate(prefab.gameObject, prefab.transform.position + Vector3.up * y, prefab.transform.rotation);
		inst.transform.parent = tags.transform;
		inst.SetActive(true);
		MissileTag tag = inst.GetComponent<MissileTag>();

		// A tag for a different missile can always be bought; the loaded type can be bought only
		// while the magazine isn't full.
		bool canReload = cannon.GetAmmo() < cannon.maxAmmo || m.type != cannon.missileType;

		int count = m.type == cannon.missileType ? cannon.GetMissingAmmo() : cannon.maxAmmo;

		tag.Setup(m, (int)(GetMissilePrice(m) * cannon.maxAmmo - loadedMissilesValue), canReload, count);
		inst.transform.localScale *= MUI_data.scale;

		return tag.GetHeight() * MUI_data.scale;
	}


	public static void Reload(eMissile mt, int price) {
		GoldManager.TryToPay(price);
		if(GoldManager.PaymentFailed()) return;

		cannon.missileType = mt;
		cannon.Reload();
		Debug.Log("Reload: " + cannon.missileType.ToString());

		PlayerShipsInBase.playerPlane.Save_Ammo_HP_Hardpoints(PlayerShipsInBase.planeBody);
		PlayerShipsInBase.RefreshPlayerPlane(false);

		instance.closeButton.SendMessage("Click");
	}

	static float GetMissilePrice(Missile m) {
		return Skills.ModifyAmmoPrice(m.price);
	}

	public static float GetMissilePrice(eMissile mt) {
		Missile m = Missile.Get(mt);
		if(!m) {
			Debug.LogError("Missile nor found: " + mt.ToString());
			return 0;
		}

		return GetMissilePrice(m);
	}

	
}
