/*
 * Picks the material for a fire-button icon from the weapons of the player's current plane. Update
 * calls Change when the plane differs from the one last seen. For the energetic types it also
 * calls Change when the tracked cannon crosses the 0.9 temperature mark. The plasma, kinetic and
 * rocket types choose by which cannon kinds the plane's Weapons component has. The energetic types
 * take one cannon from PlaneSteering's current mode and show icon 3 when it is above 0.9.
 * Otherwise they show icon 0, 1 or 2 for plasma, laser or ion, and hide the renderer when nothing
 * matches.
 */
using UnityEngine;

public class CannonFireIcon : MonoBehaviour {
	public enum eFireButtonType { plasma, kinetic, rocket, energeticPrimary, energeticSecondary, energeticIon, }
	public eFireButtonType type;
	public Material[]	icon;

	Renderer			_renderer;
	PlaneBody			body;
	Cannon				cannon;
	bool				temp;
	bool				updateTemp;

	void Awake() {
		_renderer = GetComponent<Renderer>();
	}

	void Update () {
		if(body != PlayerSquadron.GetPlaneBody()) Change();
		// temp holds the last overheat state, so Change reruns only when the state flips, for
		// example when the temperature goes from 0.85 to 0.95.
		if(updateTemp) if(cannon != null && cannon.GetTemperature() > 0.9f != temp) Change();
	}

	void Change() {
		// This returns before body is set, so Update keeps retrying each frame until steering
		// exists.
		if(PlaneSteering.instance == null) return;

		body = PlayerSquadron.GetPlaneBody();
		if(body == null) return;
		Weapons w = body.GetComponent<Weapons>();
		if(w == null) return;

		// These are cleared before branching, so a plane with no energetic cannon stops the
		// temperature polling.
		cannon = null;
		temp = false;
		updateTemp = false;

		if(type == eFireButtonType.plasma) {
			if(w.Has(eCannonType.plasmaGun)) _renderer.material = icon[0];
			else _renderer.material = icon[1];
		} else if(type == eFireButtonType.kinetic) {
			if(w.Has(eCannonType.machinegun)) _renderer.material = icon[0];
			else if(w.Has(eCannonType.gun)) _renderer.material = icon[1];
			else if(w.Has(eCannonType.ionCannon) && icon.Length >= 4) _renderer.material = icon[3];
			else _renderer.material = icon[2];
		} else if(type == eFireButtonType.rocket) {
			if(w.Has(eCannonType.rocket_sm)) _renderer.material = icon[0];
			else if(w.Has(eCannonType.rocket_med)) _renderer.material = icon[1];
			else _renderer.material = icon[2];
		} else if(type == eFireButtonType.energeticPrimary) {
			cannon = PlaneSteering.instance.GetFirstPlasmaOrLaserCannonInCurrMode();
			_renderer.enabled = true;
			if(cannon != null && cannon.IsEnergetic()) updateTemp = true;
			if(cannon != null && cannon.IsEnergetic() && cannon.GetTemperature() > 0.9f) {
				_renderer.material = icon[3];
				temp = true;
			} else if(cannon != null && cannon.cannonType == eCannonType.plasmaGun) {
				_renderer.material = icon[0];
			} else if(cannon != null && cannon.cannonType == eCannonType.laserGun) {
				_renderer.material = icon[1];
			} else if(cannon != null && cannon.cannonType == eCannonType.ionCannon) {
				_renderer.material = icon[2];
			} else {
				// With no matching cannon, the icon is hidden; the next Change turns the renderer
				// back on.
				_renderer.enabled = false;
			}
		} else if(type == eFireButtonType.energeticSecondary) {
			cannon = PlaneSteering.instance.GetGunCannonInCurrMode();
			// The ion cannon is used as a fallback when the current mode has no gun cannon.
			if(cannon == null) cannon = PlaneSteering.instance.GetIonCannonInCurrMode();
			_renderer.enabled = true;
			if(cannon != null && cannon.IsEnergetic()) updateTemp = true;
			if(cannon != null && cannon.IsEnergetic() && cannon.GetTemperature() > 0.9f) {
				_renderer.material = icon[3];
				temp = true;
			} else if(cannon != null && cannon.cannonType == eCannonType.plasmaGun) {
				_renderer.material = icon[0];
			} else if(cannon != null && cannon.cannonType == eCannonType.laserGun) {
				_renderer.material = icon[1];
			} else if(cannon != null && cannon.cannonType == eCannonType.ionCannon) {
				_renderer.material = icon[2];
			} else {
				_renderer.enabled = false;
			}
		} else if(type == eFireButtonType.energeticIon) {
			cannon = PlaneSteering.instance.GetIonCannonInCurrMode();
			_renderer.enabled = true;
			if(cannon != null && cannon.IsEnergetic()) updateTemp = true;
			if(cannon != null && cannon.IsEnergetic() && cannon.GetTemperature() > 0.9f) {
				_renderer.material = icon[3];
				temp = true;
			} else if(cannon != null && cannon.cannonType == eCannonType.plasmaGun) {
				_renderer.material = icon[0];
			} else if(cannon != null && cannon.cannonType == eCannonType.laserGun) {
				_renderer.material = icon[1];
			} else if(cannon != null && cannon.cannonType == eCannonType.ionCannon) {
				_renderer.material = icon[2];
			} else {
				_renderer.enabled = false;
			}
		}
	}
}
