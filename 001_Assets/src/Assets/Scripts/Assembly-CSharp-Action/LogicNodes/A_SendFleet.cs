/*
 * Sends one fleet to fly to another fleet. The identifying value is "fleet:target" and the save
 * format is "fleet;target".
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_SendFleet : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
    public string fleetID;
    public string targetFleetID;
    public string Identifying
    {
        get { return fleetID + ":" + targetFleetID; }
        set
        {
            if (value.Contains(":"))
            {
                var valueArr = value.Split(':');
                fleetID = valueArr[0];
                targetFleetID = valueArr[1];
            }
            else
            {
                // With no colon, only the moving fleet is set and the target keeps its value.
                fleetID = value;
            }
        }
    }

    public override string ValidateData()
    {
        // Validation needs both the moving fleet and the target to be assigned, and reports
        // whichever is missing first.
        if (string.IsNullOrEmpty(fleetID))
        {
            return Trl.Get("tEditorError_NotAssignedFleet");
        }
        
        if (string.IsNullOrEmpty(targetFleetID))
        {
            return Trl.Get("tEditorError_NotAssignedTargetFleet");
        }
        return "";
    }

    public override void LogicAction_Execute()
    {
        Fleet fl = FleetManager.GetFleetFromAllSystems(fleetID);
        // The moving fleet is searched for in every system; if it is not found, nothing moves and
        // a debug line is logged.
        if (fl != null)
        {
            fl.FlyToFleet(targetFleetID);
        }
        else
        {
            Debug.Log("-----A_Send_Fleet - fleetnotFound id: " + targetFleetID);
        }
    }

    public string Save()
    {
        return fleetID + ";" + targetFleetID;
    }

    public void Load(string save)
    {
        // Load expects both sections; an input with no ';' leaves arr[1] out of range.
        var arr = save.Split(';');
        fleetID = (arr[0]);
        targetFleetID = arr[1];
    }

}
