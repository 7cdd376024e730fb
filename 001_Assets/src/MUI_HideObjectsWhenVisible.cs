/*
 * Hides the listed objects while this component is enabled and reactivates them when it is
 * disabled, skipping null entries.
 */
using UnityEngine;

public class MUI_HideObjectsWhenVisible : MonoBehaviour {

	public GameObject[]	objects;

	void OnEnable () {
		for(int i=0;i<objects.Length;i++) {
			if (objects[i] != null) {
				objects[i].SetActive(false);
			}
		}
	}

	void OnDisable() {
		for(int i=0;i<objects.Length;i++) {
			if (objects[i] != null) {
				objects[i].SetActive(true);
			}
		}
	}
}
