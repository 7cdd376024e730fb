/*
 * Deactivates its GameObject at Start when PlayerPrefs contains the key named by keyID.
 */
using UnityEngine;

public class MUI_HideWhenKeyPresent : MonoBehaviour {
	public	string	keyID="Offer3";

	public void Start() {
		if (PlayerPrefs.HasKey(keyID)) {
			gameObject.SetActive(false);
		}
	}
}
