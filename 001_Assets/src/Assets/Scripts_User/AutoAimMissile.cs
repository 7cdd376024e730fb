/*
 * Once per second, beginning one second after it is enabled, it gives this object's missile the
 * nearest enemy hull as its target if the missile has none.
 */
using UnityEngine;

public class AutoAimMissile : MonoBehaviour {

	Missile				missile;
	float				time;

	void Start () {
		missile = GetComponent<Missile>();
	}
	
	void OnEnable () {
		time = Time.time + 1;
	}

	void Update () {
		if(time > Time.time) return;
		time = Time.time + 1;
		if(!missile || missile.HasTarget()) return;

		missile.SetTarget(FindNearestTarget());
	}

	Transform FindNearestTarget() {
		Hull nearest = HullManager.GetNearestEnemyForMissile(transform, missile.GetParty());

		if(nearest) return nearest.transform;
		return null;
	}
}
