/*
 * Static registry of icons with paths: Prepare empties it, AddIcon fills it, and Update redraws
 * every registered icon's path for a new fly time.
 */
using System.Collections.Generic;

public class FleetsPaths
{
	private static List<FleetIcon> fleetIcons;

	public static void Prepare()
	{
		fleetIcons = new List<FleetIcon>();
	}

	public static void AddIcon(FleetIcon fi)
	{
		fleetIcons.Add(fi);
	}

	public static void Update(int flyTime)
	{
		foreach (FleetIcon fleetIcon in fleetIcons)
		{
			fleetIcon.UpdatePath(flyTime);
		}
	}
}
