/*
 * When enabled or disabled, as the two flags select, activates each toShow object and deactivates
 * each toHide object, skipping null entries.
 */
using UnityEngine;

public class ShowHideOnEnableDisable : MonoBehaviour {
	public bool onEnable;
	public bool onDisable;
	public GameObject[] toShow;
	public GameObject[] toHide;

	void OnEnable() {
		if(onEnable) {
			Execute();
		}
	}

	void OnDisable() {
		if(onDisable) {
			Execute();
		}
	}

	void Execute() {
		foreach(GameObject go in toShow) {
			if(go) {
				go.SetActive(true);
			}
		}
		foreach(GameObject go in toHide) {
			if(go) {
				go.SetActive(false);
			}
		}
	}
}
