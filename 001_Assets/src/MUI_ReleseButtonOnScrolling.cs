using UnityEngine;

public class MUI_ReleseButtonOnScrolling : MonoBehaviour {

	private Vector3 pos;

	// Use this for initialization
	void Start () {
		pos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		// Moving more than about 0.03 local units (sqrt 0.001) counts as scrolling. The pressed
		// MUI object then gets Up and is released.
		if ((pos - transform.localPosition).sqrMagnitude > 0.001f) {
			pos = transform.localPosition;
			if (MUI_Input.MUIObject != null) {
				MUI_Input.MUIObject.SendMessage("Up");
				MUI_Input.MUIObject = null;
			}
		}
	}
}
