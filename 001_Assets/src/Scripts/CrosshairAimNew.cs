/*
 * Draws a marker over the current aim target: closing brackets, health and shield bars, and a
 * colored distance readout. LateUpdate hides everything when the target is lost and calls
 * SetupNewTarget when a new target appears. SetupNewTarget starts a 0.6-second timer, which Update
 * uses to reactivate and animate the brackets. SetupNewTarget also picks the name that
 * Message.Show displays.
 */
using UnityEngine;

public class CrosshairAimNew : MonoBehaviour {
	public TextMesh		distance;
	public Transform	right;
	public Transform	left;
	float time;
	Vector3 pos;
	public Renderer hp;
	public Renderer shield;
	EnergyShieldGenerator esg;
	string text;
	float oldHp = 2f;
	float oldSh = 2f;

	public void Start() {
		transform.localScale = new Vector3 (3,3,3);
		pos = new Vector3 (1.5f, 0, 0);
	}

	public void Update() {
		//time
		if(time < Time.time)return;
		float t = time - Time.time;
		pos.x = 1.2f + t*t*t*15;
		left.localPosition = pos;
		pos.x = -pos.x;
		right.localPosition = pos;
		if (!right.gameObject.activeSelf) {
			right.gameObject.SetActive (true);
			left.gameObject.SetActive (true);
			hp.enabled = true;
			shield.enabled = true;
			shield.material.SetFloat ("_progress", 0);
		}
	}

	public void LateUpdate() {
		Hull aimTarget = AimComputer.GetAimTarget ();
		if (right.gameObject.activeSelf && aimTarget == null) {
			right.gameObject.SetActive (false);
			left.gameObject.SetActive (false);
			hp.enabled = false;
			shield.enabled = false;
			// Both values go back to 2, their starting value, before the next target is compared.
			oldSh = 2;
			oldHp = 2;
			return;
		}
		if (aimTarget == null) {
			return;
		} else if (!right.gameObject.activeSelf) {
			SetupNewTarget (aimTarget);
		}

		//hp
		float newHp = aimTarget.GetDamage ();
		if (newHp != oldHp) {
			if (text != "") {
				Message.Show (text, 2f, false);
			}
			oldHp = newHp;
			hp.material.SetFloat ("_progress", newHp);
		}
		else
		if(esg != null) {
			float newSh = esg.GetShieldForCrosshair();
			if(newSh != oldSh) {
				if (text != "") {
					Message.Show (text, 2f, false);
				}
				oldSh = newSh;
				shield.material.SetFloat ("_progress", newSh);
			}
		}
		//distance
		int d = (int)AimComputer.GetDistance() / 10;
		if (d < 20) distance.text = "<color=#22FF22>" + d + "0" + Trl.Get("tDistanceValue_meter_letter") + "</color>";
		else if (d < 40) distance.text = "<color=#FFFF22>" + d + "0" + Trl.Get("tDistanceValue_meter_letter") + "</color>";
		else distance.text = "<color=#FF2222>" + d + "0" + Trl.Get("tDistanceValue_meter_letter") + "</color>";
		//position
		transform.position = PlaneCamera.t.position;
		// The marker is placed 50 units from the camera, on the line to the target's raised center
		// point.
		transform.LookAt (aimTarget.transform.position + aimTarget.transform.up * aimTarget.centerUpOffset);
		transform.position += transform.forward * 50;
	}

	void SetupNewTarget(Hull aimTarget) {
		time = Time.time + 0.6f;
		esg = aimTarget.GetComponent<EnergyShieldGenerator> ();
		PlaneBody p = aimTarget.GetComponent<PlaneBody> ();
		text = "";
		if (p != null) {
			text = p.GetPlaneNameShort();
		} else if (aimTarget.myName != "") {
			p = PlaneBody.GetPlaneBody (aimTarget.transform);
			if (p != null) {
				text = p.GetPlaneName () + "\n" + aimTarget.myName;
			} else {
				text = aimTarget.myName;
			}
		}
		if (text != "") {
			Message.Show (text, 2f, false);
		}
	}
}
