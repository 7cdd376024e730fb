/*
 * Shows the MeshRenderer for timeOn seconds and hides it for timeOff seconds of scaled time while
 * blink is set; the renderer starts hidden.
 */
using UnityEngine;

public class MUI_effect_Blink : MonoBehaviour {

	public bool blink;
	public float timeOn = 0.2f;
	public float timeOff = 0.6f;

	private Renderer _renderer;
	private float time;

	private void Awake() {
		_renderer = GetComponent<MeshRenderer>();
		_renderer.enabled = false;
		time = 0;
	}

	private void Update() {
		if (time > Time.time) {
			return;
		}
		// When blink is false the on-phase still passes with the renderer hidden, so turning blink
		// on shows it at the next phase boundary.
		if (_renderer.enabled == true) {
			_renderer.enabled = false;
			time = Time.time + timeOff;
			return;
		}
		
		time = Time.time + timeOn;
		if (blink) {
			_renderer.enabled = true;
		}
	}


	public void SetBlink(bool on) {
		blink = on;
	}

}
