/*
 * Destroys the ships of a fleet picked in the editor from A_CreateFleet nodes. The fleet id is
 * both the identifying value and the save string.
 */
using System;
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_ExplodeFleet : LogicAction, ILogicNodeSerializable, ILogicNodePicker, ILogicNodeIdentifying
{
    public string fleetID;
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
            return typeof(A_CreateFleet);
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
        // Looks for the fleet in every star system; if it is not found, the action does nothing.
        Fleet fl = FleetManager.GetFleetFromAllSystems(fleetID);
        if (fl == null)
            return;
        fl.DestroyShips();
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
