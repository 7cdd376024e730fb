/*
 * Defines logic actions that create a fleet or station when executed, together with their editor
 * validation and ';'-separated save format. SpaceLogicUnit holds the shared fleet fields and, on
 * Load, replaces the name with the campaign translation for the fleet ID. LogicStation maps each
 * station type and style to an inclusive range of eShip values and derives style and part names
 * from it. LogicStation<T> exposes its enum segment array as eShip[], builds a station fleet with
 * one ship per segment, and saves segments joined by '@'.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public abstract class LogicStation : SpaceLogicUnit
{
    public enum Type
    {
        Space,
        Ground,
    }
    public abstract Type StationType { get; }
    public abstract eShip[] Segments { get; set; }
    /// <summary>
    /// A station is dockable when any of its segments has a hangar.
    /// </summary>
    public override bool IsDockable
    {
        get
        {
            return HasHangar(Segments);
        }
    }

    /// <summary>
    /// A style's segments are the eShip values from start to end, inclusive. Type and style pairs
    /// with no case return a key whose start and end were never set.
    /// </summary>
    public static ShipsManager.GroupKey GetStationParts(Type type, int style)
    {
        ShipsManager.GroupKey ret = new ShipsManager.GroupKey();
        switch (type)
        {
            case LogicStation.Type.Space:
                switch (style)
                {
                    case 0:
                        ret.start = eShip.station_A_farm;
                        ret.end = eShip.station_A_landing_hangar;
                        break;
                    case 1:
                        ret.start = eShip.station_B_farm;
                        ret.end = eShip.station_B_landing_hangar;
                        break;
                }
                break;
            case LogicStation.Type.Ground:
                {
                    switch (style)
                    {
                        case 0:
                            ret.start = eShip.station_G_farm;
                            ret.end = eShip.station_G_landing_hangar;
                            break;
                    }
                }
                break;
        }

        return ret;
    }
    /// <summary>
    /// Must match the styles handled in GetStationParts: two space styles and one ground style.
    /// </summary>
    public static int GetStationStyleCount(Type type)
    {
        switch (type)
        {
            case Type.Space:
                return 2;
            case Type.Ground:
                return 1;
        }
        return 0;
    }
    /// <summary>
    /// Decided by the first segment alone: the index of the range that contains it, 0 when there
    /// are no segments, or -1 when no range matches.
    /// </summary>
    public static int GetStationStyle(LogicStation station)
    {
        if (station.Segments.Length == 0)
            return 0;
        var segment = station.Segments[0];

        int styles = GetStationStyleCount(station.StationType);
        for (int i = 0; i < styles; i++)
        {
            var key = GetStationParts(station.StationType, i);
            if (segment >= key.start && segment <= key.end)
                return i;

        }

        return -1;
    }

    public static string GetStationPartName(Enum part)
    {
        var factoryName = FactoryManager.GetFactoryName(FactoryManager.GetFactoryFromShip((eShip)part));

        return factoryName;
    }

    public static string[] GetStationStylePartNames(LogicStation station)
    {
        var keys = GetStationParts(station.StationType, GetStationStyle(station));

        // Inclusive range size; for example, start 10 and end 14 give 5 names.
        int count = (int)keys.end + 1 - (int)keys.start;
        var arr = new string[count];
        for (int i = 0; i < count; i++)
        {
            arr[i] = GetStationPartName(keys.start + i);
        }


        return arr;
    }

}
[Serializable]
public abstract class LogicStation<T> : LogicStation where T : Enum
{
    public T[] segments = new T[0];

    /// <summary>
    /// The array cast through object relies on T being an int-backed enum, so the runtime accepts
    /// the arrays as interchangeable.
    /// </summary>
    public override eShip[] Segments
    {
        get
        {
            return (eShip[])(object)segments;
        }
        set
        {
            segments = (T[])(object)value;
        }
    }

    /// <summary>
    /// Adds the fleet only when createAtLocation exists in the default star system; otherwise it
    /// logs an error and adds nothing.
    /// </summary>
    public override void LogicAction_Execute()
    {
        if (SpaceMap.GetDefaultStarSystem().GetLocation(createAtLocation) == null)
        {
            Debug.LogError(SpaceMap.GetDefaultStarSystem().id + ":ss  A_createFleet location not found: [" + createAtLocation + "]");
            return;
        }

        FleetManager.Add(CreateFleet());

    }

    /// <summary>
    /// Returns null when no location is set. Each segment becomes one ship, in array order.
    /// </summary>
    public override Fleet CreateFleet()
    {
        if (string.IsNullOrEmpty(createAtLocation) )
            return null;

        Fleet f = new Fleet(fleetID, createAtLocation, state, isStation: true);

        f.SetNation(nation);
        for (int i = 0; i < segments.Length; i++)
        {
            f.AddShips((eShip)(object)segments[i], 1, 0);
        }
        f.SetExtraData(0, 0, fleetName);

        return f;
    }

    /// <summary>
    /// Adds to the base checks: at least one segment, and a prefab for every segment; all errors
    /// are joined by newlines.
    /// </summary>
    public override string ValidateData()
    {
        string ret = "";
        ret = base.ValidateData();

        if (segments.Length < 1)
            ret += (ret.Length > 0 ? "\n" : "") + Trl.Get("tEditorError_AtLeastOneModuleRequired");
        for (int i = 0; i < segments.Length; i++)
        {
            if (ShipsManager.GetPrefab((eShip)(object)segments[i], true) == null)
            ret += (ret.Length > 0 ? "\n" : "") + Trl.Get("tEditorErrorInternal_BadShipPrefab") 
                    + " " + fleetID + " " + fleetName;
        }


        return ret;
    }

    /// <summary>
    /// Field order is nation;state;location;segments;fleetID;fleetName, with enums as integers and
    /// segments joined by '@'. For example, segments 5 and 6 are written as '5@6'.
    /// </summary>
    public override string Save()
    {
        string segs = "";

        for (int i = 0; i < segments.Length; i++)
        {
            segs += "@" + ((int)(object)segments[i]).ToString();
        }
        if (segs.Length > 0)
        {
            segs = segs.Substring(1);
        }
        return ((int)nation).ToString() + ";" + ((int)state).ToString() + ";" + createAtLocation + ";" + segs + ";" + fleetID + ";" + fleetName;

    }

    /// <summary>
    /// Reads the Save fields by position, so six parts are required. base.Load then replaces the
    /// fleet name read here with the translation for fleetID.
    /// </summary>
    public override void Load(string save)
    {
        string[] arr = save.Split(';');

        nation = (eNation)int.Parse(arr[0]);
        state = (eFleetState)int.Parse(arr[1]);
        createAtLocation = arr[2];

        if (arr[3].Length > 0)
        {
            string[] chars = arr[3].Split('@');

            segments = new T[chars.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                segments[i] = (T)(object)(eShip)int.Parse(chars[i]);
            }
        }
        else
        {
            segments = new T[0];
        }

        fleetID = arr[4];
        fleetName = arr[5];

        base.Load(save);
    }
}
[Serializable]
public abstract class SpaceLogicUnit : LogicAction, ILogicIdentifiable, ILogicNodeIdentifying, ILogicNodeSerializable, ILogicLocalizable, ILogicDockable, ILogicNationRef
{
    /// <summary>
    /// True as soon as any part reports a hangar; an empty array gives false.
    /// </summary>
    protected static bool HasHangar(eShip[] parts)
    {
        for (int i = parts.Length - 1; i >= 0; i--)
        {
            if (ShipsManager.HasHangar(parts[i]))
                return true;
        }

        return false;
    }

    public eNation nation = eNation.pirates;

    public eFleetState state = eFleetState.known;
    public string createAtLocation = "";

    public string fleetID = "";
    public string fleetName = "";

    public string Name { get => fleetName; set => fleetName = value; }
    public string PID => LogicHelper.GetPID(GetType());
    public eNation[] NationRef => new eNation[] { nation};

    int ILogicLocalizable.SystemID { get; set; }

    /// <summary>
    /// Same field as createAtLocation, so setting it through ILogicLocalizable changes where the
    /// fleet is created.
    /// </summary>
    string ILogicLocalizable.LocationID { get => createAtLocation; set => createAtLocation = value; }
    public string Identifying { get => GetID(); set => SetID(value); }
    public abstract bool IsDockable { get; }

    public void SetID(string id)
    {
        fleetID = id;
    }
    public string GetID()
    {
        return fleetID;
    }

    public void Removed()
    {
        
    }

    /// <summary>
    /// An empty ID or name is allowed; among required fields only a missing location is an error.
    /// Messages are joined by newlines.
    /// </summary>
    public override string ValidateData()
    {

        string ret = "";
        string d;

        if (!string.IsNullOrEmpty(fleetID))
        {
            d = LogicManager.CheckData_ID(fleetID);
            if (d.Length > 0)
                ret += (ret.Length > 0 ? "\n" : "") + d;
        }

        if (!string.IsNullOrEmpty(fleetName))
        {
            d = LogicManager.CheckData_Name(fleetName);
            if (d.Length > 0)
                ret += (ret.Length > 0 ? "\n" : "") + d;
        }

        if (string.IsNullOrEmpty(createAtLocation))
            ret += (ret.Length > 0 ? "\n" : "") + Trl.Get("tEditorError_NotAssignedLocation");

        return ret;
    }

    /// <summary>
    /// Only sets fleetName from the current campaign's translation table for fleetID;
    /// LogicStation&lt;T&gt; calls it after parsing its own fields.
    /// </summary>
    public virtual void Load(string save)
    {
        if (Campaign.Current.type == Campaign.Type.Standard)
            fleetName = StandardCampaignLocalization.GetTrl(fleetID);
        else
            fleetName = SocialCampaignLocalization.GetTrl(fleetID);
    }

    public abstract string Save();
    public abstract Fleet CreateFleet();
}
