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
			int num = 3;
			Vector3[] array = new Vector3[num];
			array[0] = start.localPosition;
			array[num - 1] = destination.localPosition;
			for (int i = 1; i < num - 1; i++)
			{
				array[i] = (array[0] * (num - 1 - i) + array[num - 1] * i) / (num - 1);
			}
			GetComponent<MapPath>().BuildPath(array);
		}
	}

	private Fleet FindLastAddedSelectedFleet()
	{
		List<string> list = FleetMapSelection.list;
		if (list == null)
		{
			return null;
		}
		int num = list.Count - 1;
		Fleet fleet = null;
		while (fleet == null && num >= 0)
		{
			fleet = FleetManager.GetFleetByID(list[num]);
			num--;
		}
		return fleet;
	}
}
