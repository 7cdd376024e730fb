/*
 * Removes the FleetColor entry of a picked space unit, so its color is restored. The id is both
 * the identifying value and the save string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_RestoreFleetColor : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNodePicker
{
    public string fleetID = "";
    public string Identifying
    {
        get { return fleetID; }
        set
        {
            fleetID = value;
        }
    }

    public Type PickType
    {
        get
        {
            return  typeof(SpaceLogicUnit);
        }
    }

    public LE_LI_LogicList.FilterList FilterPickList
    {
        get
        {
            return null;
        }
    }

    public string Title { get { return null; } }

    public override string ValidateData()
    {
        // Fails validation only when no fleet is assigned.
        return string.IsNullOrEmpty(fleetID) ? Trl.Get("tEditorError_NotAssignedFleet") : "";
    }

    public override void LogicAction_Execute()
    {
        FleetColor.Remove(fleetID);
    }

    public string Save()
    {
        return fleetID;
    }

    public void Load(string save)
    {
        fleetID = save;
    }

}
