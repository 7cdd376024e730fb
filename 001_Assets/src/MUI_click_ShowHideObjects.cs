/*
 * Click deactivates every objectToHide entry, then activates every objectToShow entry, skipping
 * nulls. Because hiding runs first, an object in both lists ends up shown.
 */
using UnityEngine;

public class MUI_click_ShowHideObjects : MonoBehaviour {

	public GameObject[]	objectToShow;
	public GameObject[]	objectToHide;
	
	void Start () {
	}

	public void Click() {
		if (objectToHide != null) {
			for(int i=0;i<objectToHide.Length;i++) {
				if (objectToHide[i] != null) {
					objectToHide[i].SetActive(false);
				}
			}
		}
		if (objectToShow != null) {
			for(int i=0;i<objectToShow.Length;i++) {
				if (objectToShow[i] != null) {
					objectToShow[i].SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Replaces only the first slot, and only when that slot already holds an object.
	/// </summary>
	public void SetObjectToShow(GameObject obj) {
		if (objectToShow.Length != 0 && objectToShow[0] != null) {
			objectToShow[0] = obj;
		}
	}

}
