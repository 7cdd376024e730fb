/*
 * Sets a jumpgate's completion percent, and records the gate as jumped once the percent reaches
 * 100. The save format is "fleetID;progress".
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_JumpgateSetProgress : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
    public string fleetID;
    public int progress;

    public string Identifying
    {
        get
        {
            if (string.IsNullOrEmpty(fleetID))
                return string.Empty;

            // Gives "id:progress"; the setter reads only the id part.
            return fleetID + ":" + progress;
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
        Debug.LogWarning("Jumpgate Progress:" + progress);
        // At 100 or more, for example 100, the gate id is added to JumpedWormholes before the
        // percent is set; at 99 it is not added.
        if (progress >= 100)
        {
            JumpedWormholes.Add(fleetID);
        }
        JumpGates.Get(fleetID).SetPercent(progress);
    }

    public string Save()
    {
        return string.Format("{0};{1}", fleetID, progress);
    }

    public void Load(string save)
    {
        var arr = save.Split(';');
        fleetID = arr[0];
        progress = int.Parse(arr[1]);
    }
}
