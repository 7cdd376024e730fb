/*
 * Maps the OK key to a click. On the key-down frame, the first MUI_OKButton to react finds the
 * active button with the smallest world z and sends it Click. The static timestamp makes every
 * other instance skip that same frame. Nothing happens while the in-game UI editor is editing.
 */
using UnityEngine;

public class MUI_OKButton : MonoBehaviour {

	protected static float handledOkTime;

	void Update() {
		if (MUI_Input.OKKeyCode != KeyCode.None && Input.GetKeyDown(MUI_Input.OKKeyCode)) {
			if (IngameUIEditor.IsEditing()) {
				return;
			}
			if (handledOkTime == Time.unscaledTime) { // handled by other object
				return;
			}
			handledOkTime = Time.unscaledTime;
			MUI_OKButton[] buttons = FindObjectsOfType(typeof(MUI_OKButton)) as MUI_OKButton[];
			float minZ = 10000.0f;
			MUI_OKButton okButtonToActivate = null;
			for(int i=0;i<buttons.Length;i++) {
				if (buttons[i].gameObject.activeInHierarchy && buttons[i].gameObject.transform.position.z < minZ) {
					minZ = buttons[i].gameObject.transform.position.z;
					okButtonToActivate = buttons[i];
				}
			}
			if (okButtonToActivate != null) {
				okButtonToActivate.gameObject.SendMessage("Click");
			}
		}
	}
}
