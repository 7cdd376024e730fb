/*
 * Stores a fleet ID on a GameObject; the static lookup climbs transform parents to the nearest
 * holder.
 */
using UnityEngine;

public class FleetID : MonoBehaviour
{
	private string fleetID;

	public void SetFleetID(string id)
	{
		fleetID = id;
	}

	public static string GetFleetID(Transform t)
	{
		FleetID fleetID = null;
		while (t != null && fleetID == null)
		{
			fleetID = t.GetComponent<FleetID>();
			t = t.parent;
		}
		return fleetID.fleetID;
	}
}
