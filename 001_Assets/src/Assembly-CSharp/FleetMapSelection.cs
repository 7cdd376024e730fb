/*
 * Keeps the selected fleet IDs in a static list shared game-wide and created on demand. It
 * supports membership tests and a save format in which every ID is followed by '|'.
 */
using System.Collections.Generic;
using UnityEngine;

public class FleetMapSelection : MonoBehaviour
{
	public static List<string> list;

	public static bool HasAnyFleet()
	{
		if (list == null)
		{
			return false;
		}
		return list.Count > 0;
	}

	public static bool Exist(string fleetID)
	{
		if (list == null)
		{
			return false;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] == fleetID)
			{
				return true;
			}
		}
		return false;
	}

	public static void Add(string fleetID)
	{
		if (list == null)
		{
			Init();
		}
		list.Add(fleetID);
	}

	public static void Remove(string fleetID)
	{
		if (list == null)
		{
			return;
		}
		// Iterating backwards keeps RemoveAt from skipping entries, so every duplicate of the ID
		// is removed.
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (list[i] == fleetID)
			{
				list.RemoveAt(i);
			}
		}
	}

	public static void Init()
	{
		if (list != null)
		{
			list.Clear();
		}
		list = new List<string>();
	}

	public static string GetSaveString()
	{
		if (list == null || list.Count < 1)
		{
			return "";
		}
		string text = "";
		foreach (string item in list)
		{
			text = text + item + "|";
		}
		return text;
	}

	public static void LoadFromString(string s)
	{
		Init();
		if (!(s == ""))
		{
			string[] fleetIDs = s.Split('|');
			// Skips the last element, the empty string after the trailing '|'; e.g. "a|b|" splits
			// into a, b and "".
			for (int i = 0; i < fleetIDs.Length - 1; i++)
			{
				list.Add(fleetIDs[i]);
			}
		}
	}
}
