/*
 * Scales the object by an AnimationCurve sampled over a looping period of time seconds.
 * Separately, it can toggle the renderer at blinkFrequency, either indefinitely or for a set
 * duration. The start and stop handlers are private, reachable by name through SendMessage.
 * StopPulse restores the scale captured in Start, and StopBlink leaves the renderer visible.
 */
using UnityEngine;

public class MUI_effect_Pulse : MonoBehaviour {

	public float time = 3;
	public AnimationCurve scale;
	public bool startPulsing = true;
	public bool pulseWhenPaused = false;

	private	float currentTime = 0;
	private bool pulse = false;
	private Vector3 localScale;
	/// <summary>
	/// Lets StopPulse skip restoring the scale when it runs before Start has captured localScale.
	/// </summary>
	private bool initialized = false;
	private bool blink = false;
	private float blinkTime = 0;
	private float blinkCurrTime = 0;
	public float blinkFrequency = 0.5f;
	private Renderer r;

	private void Awake() {
		r = GetComponent<Renderer>();
	}

	void Start () {
		localScale = transform.localScale;
		initialized = true;
		pulse = startPulsing;
	}

	private void StopPulse() {
		pulse = false;
		currentTime = 0;
		if (initialized) {
			transform.localScale = localScale;
		}
	}

	private void StartPulse() {
		pulse = true;
	}

	// Update is called once per frame
	void Update () {
		if (pulse) {
			// The curve reads 0 to 1 across the period: with time 3 and currentTime 1.5, it is
			// sampled at 0.5.
			transform.localScale = localScale * scale.Evaluate(currentTime / time);
			// Advances on unscaled time, but freezes while timeScale is 0 unless pulseWhenPaused
			// is set.
			if (Time.timeScale > 0 || pulseWhenPaused) {
				currentTime += Time.unscaledDeltaTime;
			}
			if (currentTime > time) {
				currentTime -= time;
			}
		}
		if (blink) {
			if (Time.timeScale > 0) {
				// Dividing by timeScale gives real seconds, so the blink rate ignores slow motion;
				// a paused game freezes it.
				blinkCurrTime += Time.deltaTime / Time.timeScale;
			}
			if (blinkCurrTime >= blinkFrequency) {
				blinkCurrTime -= blinkFrequency;
				if (r) {
					r.enabled = !(r.enabled);
				}
			}
			// A blinkTime of 0 means blink until StopBlink; a positive value counts down and then
			// stops.
			if (blinkTime > 0) {
				blinkTime -= Time.deltaTime;
				if (blinkTime <= 0) {
					StopBlink();
				}
			}
		}
	}

	private void StartBlink() {
		blink = true;
		blinkTime = 0;
		blinkCurrTime = 0;
	}

	private void StopBlink() {
		blink = false;
		blinkTime = 0;
		blinkCurrTime = 0;
		if (r) {
			r.enabled = true;
		}
	}

	private void StartBlinkTime(float time) {
		blink = true;
		blinkTime = time;
		blinkCurrTime = 0;
	}

}
