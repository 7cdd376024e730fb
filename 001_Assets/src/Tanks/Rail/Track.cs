/*
 * Closed loop of waypoint transforms whose markers are hidden at start. Callers find the nearest
 * node and step to the next one, wrapping from last to first, and the editor draws the loop in
 * yellow.
 */
using UnityEngine;

public class Track : MonoBehaviour
{
	public Transform[] point;

	public void Start()
	{
		foreach(Transform t in point)
		{
			t.gameObject.SetActive(false);
		}
	}

	public Transform FindNearestNode(Transform t0)
	{
		Transform t = null;
		// The squared-distance limit of 1,000,000 means nodes 1000 units or farther away are never
		// chosen, leaving null.
		int dist = 1000000;

		foreach(Transform t2 in point)
		{
			float d = (t2.position - t0.position).sqrMagnitude;
			if(d < dist)
			{
				t = t2;
				dist = (int)d;
			}
		}

		return t;
	}

	public Transform GetNextNode(Transform t0)
	{
		for (int i = 0; i < point.Length; i++)
		{
			if(point[i] == t0)
			{
				if (i == point.Length - 1)
					return point[0];
				return point[i + 1];
			}
		}
		// Reached only when t0 is not one of the points.
		return null;
	}

	public void OnDrawGizmos()
	{
		if (point == null)
			return;

		Gizmos.color = Color.yellow;
		int i = 0;
		for (; i < point.Length - 1; i++)
		{
			Gizmos.DrawLine(point[i].position, point[i + 1].position);
		}
		Gizmos.DrawLine(point[i].position, point[0].position);
	}
}
