/*
 * Holds a static list of fleet IDs and saves it as one string with each ID followed by '|'. Add
 * creates the list on demand and skips IDs already present, Init empties it, and LoadFromString
 * rebuilds it from GetSaveString's output.
 */
using System;
using System.Collections.Generic;

public class ProtectFleet
{
    public static void Add(string fleetID)
    {
        if (list == null)
	{
            Init();
	}
        if (list.Contains(fleetID))
	{
            return;
	}
        list.Add(fleetID);
    }

    public static void Remove(string fleetID)
    {
        if (list == null)
	{
            return;
	}
        // Removes the first matching entry only.
        for (int i = 0; i < list.Count; i++)
        {
            if (!(list[i] != fleetID))
	    {
                list.RemoveAt(i);
                return;
	    }
        }
    }

    public static bool Contains(string fleetID)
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

    public static void Init()
    {
        if (list != null)
        {
            list.Clear();
            return;
        }
        list = new List<string>();
    }

    public static string GetSaveString()
    {
        if (list == null || list.Count < 1)
	{
            return "";
	}
        string saveString = "";
        using (List<string>.Enumerator enumerator = list.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                string fleetID = enumerator.Current;
                saveString = saveString + fleetID + "|";
            }
        }
        return saveString;
    }

    public static void LoadFromString(string s)
    {
        Init();
        // An empty string leaves the list cleared by Init.
        if (s == "")
	{
            return;
	}
        string[] fleetIDs = s.Split('|', StringSplitOptions.None);
        // The trailing '|' leaves an empty last element, which the loop skips: "a|b|" splits into
        // a, b and "", adding a and b.
        for (int i = 0; i < fleetIDs.Length - 1; i++)
        {
            list.Add(fleetIDs[i]);
        }
    }

    private static List<string> list;
}
