/*
 * Ticking updateNow in the editor renames each ShipPair object under this transform to its shipID.
 * The search recurses through children that have no ShipPair.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UpdateNames : MonoBehaviour {

	public bool updateNow;
	void Update () {
		if(!updateNow) return;
		updateNow = false;

		foreach(Transform t in transform) {
			UpdateNamesNow(t);
		}
	}

	void UpdateNamesNow (Transform p) {
	
		foreach(Transform b in p) {

			ShipPair sp = b.GetComponent<ShipPair>();
			if(sp == null) {
				UpdateNamesNow(b);
				continue;
			}

			b.gameObject.name = sp.shipID.ToString();
		}
		

	}
}
