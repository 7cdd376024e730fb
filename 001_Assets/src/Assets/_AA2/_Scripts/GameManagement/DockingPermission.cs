using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static blacklist of fleet IDs: a fleet that is not in the list may be docked at, and the list is
/// shared by all callers.
/// </summary>
public class DockingPermission
{
    static List<string> fleetDockingPermissions;

    //! handle permission as blacklist, docking allowed by default
    public static void Add(string fleetID)
    {
        if (fleetDockingPermissions == null)
            fleetDockingPermissions = new();
        // Duplicate IDs are ignored, so a single Remove always clears a fleet.
        foreach (string v in fleetDockingPermissions)
            if (v == fleetID)
                return;
        fleetDockingPermissions.Add(fleetID);
    }

    public static void Remove(string fleetID)
    {
        if (fleetDockingPermissions == null)
            return;
        if (fleetDockingPermissions.Contains(fleetID))
            fleetDockingPermissions.Remove(fleetID);
    }

    /// <summary>
    /// Enemy fleets and fleets without a hangar are refused before the blacklist is checked.
    /// </summary>
    public static bool CanDockAtFleet(Fleet fleet)
    {
        if (fleet == null)
            return false;
        if (fleet.IsEnemy())
            return false;
        if (!fleet.HasHangar())
            return false;

        if (fleetDockingPermissions == null)
            return true;               // no list, no blocked targets to evaluate -> free docking (no missions or mission not active)

        return !fleetDockingPermissions.Contains(fleet.GetID());
    }

    public static bool IsBlocked(Fleet fleet)
    {
        if (fleetDockingPermissions == null)
            return false;

        return fleetDockingPermissions.Contains(fleet.GetID());
    }

    //! any fleet which the player could dock at?
    public static bool CanDock()
    {
        if (FleetManager.fleetsAround == null)
            return false;

        foreach (var f in FleetManager.fleetsAround)
        {
            if (f == null)
                continue;

            if (CanDockAtFleet(f))
                return true;
        }

        return false;
    }

    public static string GetSaveString()
    {
        if (fleetDockingPermissions == null)
            return "";

        string s = "";
        // Each ID is followed by '@', e.g. "a@b@"; LoadFromString drops the empty piece after the
        // last separator.
        foreach (string v in fleetDockingPermissions)
            s += v + "@";

        return s;
    }

    public static void LoadFromString(string s)
    {
        // Cleared first, so an empty string leaves docking unrestricted.
        fleetDockingPermissions = null;

        if (s == "")
            return;

        string[] l = s.Split('@');
        fleetDockingPermissions = new List<string>();
        foreach(var id in l)
        {
            if (id != "")
                fleetDockingPermissions.Add(id);
        }
    }
}
