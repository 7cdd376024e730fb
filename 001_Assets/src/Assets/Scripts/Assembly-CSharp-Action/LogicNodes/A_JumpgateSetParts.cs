/*
 * Sets how many parts the jumpgate with fleetID has. The save format is "fleetID;parts".
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_JumpgateSetParts : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
    public string fleetID;
    public int parts;

    public string Identifying
    {
        get
        {
            
            if (string.IsNullOrEmpty(fleetID))
                return string.Empty;
            // Gives "id:parts", or an empty string when unassigned. The setter reads only the id
            // before the colon, so parts keeps its value.
            return fleetID + ":" + parts;
        }
        set
        {
            fleetID = value.Split(':')[0];
        }
    }

    public override string ValidateData()
    {
        return string.IsNullOrEmpty(fleetID) ? Trl.Get("tEditorError_NotAssignedJumpgate") : "";
    }

    public override void LogicAction_Execute()
    {
        // Looks up the gate by the stored id and sets its part count.
        JumpGates.Get(fleetID).SetPartsNum(parts);
    }

    public string Save()
    {
        return string.Format("{0};{1}", fleetID, parts);
    }

    public void Load(string save)
    {
        var arr = save.Split(';');
        fleetID = arr[0];
        parts = int.Parse(arr[1]);
    }

}
