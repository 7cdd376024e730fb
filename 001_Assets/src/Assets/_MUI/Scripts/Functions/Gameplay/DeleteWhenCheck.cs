/*
 * Destroys its GameObject at Start unless the stored check equals notChecked.
 */
using UnityEngine;

public class DeleteWhenCheck : MonoBehaviour {
	
	public eCheck check;
	public bool notChecked;

	public void Start () {
		if (MUI_data.Get(check) != notChecked)
			Destroy(gameObject);
	}
}
