/*
 * Steers the object around a closed loop of track points at a fixed speed and turn rate. Boats
 * report their speed from TrackVehicleBoat, while other ships register with ShipFormation at
 * start. Nothing moves until InitTrack receives two or more points, and the component removes
 * itself once its hull is no longer alive.
 */
using UnityEngine;

public class Ship: MonoBehaviour
{
	public bool boat;

    float moveSpeed;
    float turnSpeed;

	Hull hull;
	Vector3[] track;
	int nodeIdx;

	TrackVehicleBoat boatV;

	public void Start()
	{
		hull = Hull.Get(transform);

		if (boat)
		{
			boatV = GetComponent<TrackVehicleBoat>();
		}
		else 		
		{
			ShipFormation.Register(this);
		}
    }

	public void InitTrack(Vector3[] _track, float _moveSpeed, float _turnSpeed)
	{
		// A track with fewer than two points is ignored and any earlier track stays in place;
		// nodeIdx 1 starts the ship heading for the second point.
		if (_track.Length < 2) {
			return;
		}

		track = _track;
		moveSpeed = _moveSpeed;
		turnSpeed = _turnSpeed;
		nodeIdx = 1;
	}

	public Hull GetHull()
	{
		return hull;
	}

	public float GetSpeed()
	{
		if (boatV) return boatV.GetSpeed();
		return moveSpeed;
	}

	public void OnDrawGizmosSelected()
	{
		if (track == null) return;

		Gizmos.color = new Color(0.8f, 0.8f, 0.8f, 1.0f);

		int i = 0;
		for (i = 0; i < track.Length - 1; i++) {
			Gizmos.DrawLine(track[i], track[i + 1]);
		}
		
		Gizmos.DrawLine(track[i], track[0]);

		Vector3 c = (track[0] + track[1]) / 2; // center of segment 0
		Vector3 p = (track[1] - track[0]) / 10;// turn direction vector
		Vector3 n = new Vector3(p.z, p.y, -p.x);// nudge vector
		Gizmos.DrawLine(c, c - p + n);
		Gizmos.DrawLine(c, c - p - n);
	}

	public void Update()
	{
		if (!hull.IsAlive()) {
			Destroy(this);
			return;
		}

		if (track == null) return;

		Vector3 d = track[nodeIdx] - transform.position;
		d.y = 0;
		float dr = d.magnitude;
		// Within 300 horizontal units of the target node, the target moves to the next node,
		// wrapping to 0 after the last so the loop closes.
		if (dr < 300) { // next node is close, go to next
			nodeIdx = (nodeIdx + 1) % track.Length;
			d = track[nodeIdx] - transform.position;
			d.y = 0;
			dr = d.magnitude;
		}
		d /= dr; // normalize

		// ot is the sideways share of the unit direction and is positive when the target lies to
		// the right. When the target is almost straight behind, ot is forced to ±1 so the ship
		// turns at full rate instead of barely turning.
		float ot = Vector3.Dot(d, transform.right);
		if (Mathf.Abs(ot) < 0.1f && Vector3.Dot(d, transform.forward) < 0) { // nearly completely opposite, chose turn direction
			ot = Mathf.Sign(ot);
		}

		float turn = ot * turnSpeed * Time.deltaTime;

		transform.Rotate(0, turn, 0);
		transform.position += transform.forward * moveSpeed * Time.deltaTime;
	}
}
