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
		for (int num = list.Count - 1; num >= 0; num--)
		{
			if (list[num] == fleetID)
			{
				list.RemoveAt(num);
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
			string[] array = s.Split('|');
			for (int i = 0; i < array.Length - 1; i++)
			{
				list.Add(array[i]);
			}
		}
	}
}
