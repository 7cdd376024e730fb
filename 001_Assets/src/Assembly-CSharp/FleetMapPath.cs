/*
 * Draws a straight map path from the start transform to the newest selected fleet that still
 * exists. The renderer is hidden when there is no such fleet or the two ends are under 0.1 apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class FleetMapPath : MonoBehaviour
{
	public Transform start;
	public Transform destination;
	public static FleetMapPath instance;

	private void Awake()
	{
		instance = this;
	}

	private void OnEnable()
	{
		GetComponent<Renderer>().enabled = false;
		Fleet fleet = FindLastAddedSelectedFleet();
		if (fleet == null)
		{
			return;
		}
		destination.localPosition = SpaceMap.Space2Map(fleet.GetPosition());
		Vector3 direction = start.localPosition - destination.localPosition;
		if (!(direction.magnitude < 0.1f))
		{
			GetComponent<Renderer>().enabled = true;
			int pointCount = 3;
			Vector3[] points = new Vector3[pointCount];
			points[0] = start.localPosition;
			points[pointCount - 1] = destination.localPosition;
			for (int i = 1; i < pointCount - 1; i++)
			{
				// Linear interpolation; with three points, the single middle point is the midpoint
				// of start and destination.
				points[i] = (points[0] * (pointCount - 1 - i) + points[pointCount - 1] * i) / (pointCount - 1);
			}
			GetComponent<MapPath>().BuildPath(points);
		}
	}

	private Fleet FindLastAddedSelectedFleet()
	{
		List<string> list = FleetMapSelection.list;
		if (list == null)
		{
			return null;
		}
		int index = list.Count - 1;
		Fleet fleet = null;
		// Walks the selection from newest to oldest, skipping IDs that no longer resolve to a
		// fleet.
		while (fleet == null && index >= 0)
		{
			fleet = FleetManager.GetFleetByID(list[index]);
			index--;
		}
		return fleet;
	}
}
