/*
 * Same waypoint loop as the land track, with a wider search radius and two flags that select the
 * gizmo colour. It also draws an arrow showing travel direction.
 */
using UnityEngine;

public class TrackBoat : MonoBehaviour
{
	public bool ourShip, enemyShip;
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
		// A squared limit of 81,000,000 gives a 9000-unit search radius, and nodes beyond it yield
		// null.
		int dist = 81000000;
		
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
		return null;
	}
	
	public void OnDrawGizmos()
	{
		if (point == null)
			return;

		Gizmos.color = Color.blue;
		if(ourShip)
			Gizmos.color = new Color(0, 0.6f, 1, 1);
		if (enemyShip)
			Gizmos.color = new Color(0.5f, 0, 1, 1);

		int i = 0;
		for (; i < point.Length - 1; i++)
		{
			Gizmos.DrawLine(point[i].position, point[i + 1].position);
		}
		Gizmos.DrawLine(point[i].position, point[0].position);

		//-- draw direction arrow:
		Vector3 mid = (point[0].position + point[1].position) / 2;
		Vector3 dir = (point[1].position - point[0].position) / 10;
		// dir turned 90 degrees in the horizontal plane, giving the chevron's half-width.
		Vector3 r = new Vector3(dir.z, dir.y, -dir.x);
		Gizmos.DrawLine(mid, mid - dir + r);
		Gizmos.DrawLine(mid, mid - dir - r);
	}
}
