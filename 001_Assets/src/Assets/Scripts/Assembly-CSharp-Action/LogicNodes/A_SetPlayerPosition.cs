/*
 * Moves the player to a picked space unit, and stores that unit's star system with it. The system
 * id is worked out at save time from the editor item. The save format is "fleetID;S<systemId>".
 */
using System;
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_SetPlayerPosition : LogicAction, ILogicNodeSerializable, ILogicNodeGroupPicker, ILogicNodePicker, ILogicNodeIdentifying
{
    public string fleetID;
    public string starSystemID;

    public Type PickType
    {
        get
        {
            return typeof(SpaceLogicUnit);
        }
    }

    public LE_LI_LogicList.FilterList FilterPickList
    {
        get
        {
            return null;
        }
    }

    public Type[] GroupTypes
    {
        get
        {
            return LE_LI_FilteredLogicList.DefaultSpaceUnits;
        }
    }

    public string Title { get { return null; } }

    public string Identifying
    {
        get
        {
            return fleetID;
        }
        set
        {
            fleetID = value;
        }
    }

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
        {
            return Trl.Get("tEditorError_NotAssignedFleet");
        }
        if (string.IsNullOrEmpty(starSystemID))
        {
            return Trl.Get("tEditorError_NotAssignedStar");
        }
        return "";
    }

    public override void LogicAction_Execute()
    {
        // The current star system is assigned before SetPlayerPosition is called, so that call
        // already sees the new system.
        Player.currentStarSystemID = starSystemID;
        Player.SetPlayerPosition(fleetID);
        Debug.Log("---SetPlayerPosition " + Player.spacePosition + "  " + starSystemID);
    }

    public string Save()
    {
        if (string.IsNullOrEmpty(fleetID))
            return string.Empty;

        // Save reads the unit's system from the editor item and overwrites starSystemID with it.
        // For example, SystemID 7 gives "S7".
        var saveObj = LogicEditorManager.GetItem(this) as ILogicLocalizable;

        // An item that is not ILogicLocalizable saves as an empty string, as an unassigned fleet
        // does.
        if (saveObj == null)
            return string.Empty;


        starSystemID = "S" + saveObj.SystemID.ToString();
        return fleetID + ";" + starSystemID;
    }

    public void Load(string save)
    {
        var arr = save.Split(';');
        fleetID = arr[0];
        starSystemID = arr[1];
    }

}
