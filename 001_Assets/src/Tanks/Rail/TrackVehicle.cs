/*
 * Drives its object around a Track. If none is assigned, it takes the first one found or removes
 * this component when there is none. It aims at the node after the nearest one, then each frame
 * steers toward it and moves forward at constant speed.
 */
using UnityEngine;

public class TrackVehicle : MonoBehaviour
{
	public Track track;
	public float speed = 10;
	public float turnSpeed = 90;
	public Transform node;

	public void Start()
	{
		if (track == null)
		{
			Track[] tt = (Track[]) FindObjectsOfType(typeof (Track));
			if (tt != null && tt.Length > 0)
				track = tt[0];
			else
			{
				Destroy(this);
				return;
			}
		}

		node = track.GetNextNode(track.FindNearestNode(transform));
	}
	
	public void Update()
	{
		if (node == null)
			return;

		Vector3 dir = node.position - transform.position;
		dir.y = 0;
		float d = dir.magnitude;
		// Distance is measured flat on XZ, and within 7 units the target advances to the following
		// node.
		if (d < 7)
		{
			node = track.GetNextNode(node);

			dir = node.position - transform.position;
			dir.y = 0;
			d = dir.magnitude;
		}
		dir /= d;

		//-- Rotate:
		float r = Vector3.Dot(dir, transform.right) * turnSpeed * Time.deltaTime;
		transform.Rotate(0, r, 0);

		//-- Move Forward:
		transform.position += transform.forward * speed * Time.deltaTime;
	}
}
