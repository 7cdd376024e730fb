/*
 * Moves a boat around an unflagged TrackBoat loop like the land vehicle. Each boat keeps a random
 * sideways offset so they spread out. It also uses a wider 80-unit arrival radius and forces a
 * full turn when the target is behind.
 */
using System;
using UnityEngine;

public class TrackVehicleBoat : MonoBehaviour
{
	public TrackBoat track;
	public float moveSpeed = 10;
	public float turnSpeed = 90;
	public Transform node;
	public Vector3 offset;

	public void Start()
	{
		// The offset is a horizontal vector of at most 50 units, fixed for this boat's lifetime.
		offset = UnityEngine.Random.onUnitSphere * 50;
		offset.y = 0;

		if (track == null)
		{
			TrackBoat[] tt = (TrackBoat[]) FindObjectsOfType(typeof (TrackBoat));
			if (tt != null && tt.Length > 0)
			{
				foreach(TrackBoat t in tt)
				{
					// Keeps the last loop with neither ship flag set, so flagged ship loops are
					// ignored.
					if(!t.ourShip && !t.enemyShip)
						track = t;
				}
			}

			if(track == null)
			{
				Destroy(this);
				return;
			}
		}

		node = track.GetNextNode(track.FindNearestNode(transform));
	}

	public float GetSpeed()
	{
		return moveSpeed;
	}
	
	public void Update()
	{
		if (node == null)
			return;
		
		Vector3 dir = node.position - transform.position + offset;
		dir.y = 0;
		float d = dir.magnitude;
		if (d < 80)
		{
			node = track.GetNextNode(node);
			
			dir = node.position - transform.position + offset;
			dir.y = 0;
			d = dir.magnitude;
		}
		dir /= d;
		
		//-- Rotate:
		float r = Vector3.Dot(dir, transform.right);
		// With the target nearly dead astern the right-dot is near zero, so it is replaced by ±1
		// to turn at full rate.
		if(Mathf.Abs(r) < 0.1f && Vector3.Dot(dir, transform.forward) < 0)
			r = Mathf.Sign(r);
		r = r * turnSpeed * Time.deltaTime;
		transform.Rotate(0, r, 0);
		
		//-- Move Forward:
		transform.position += transform.forward * moveSpeed * Time.deltaTime;
	}
}
