/*
 * Keeps FleetMapSelection in step with the A_SelectFleet nodes in the editor and adds the fleet to
 * the selection when run. A fleet id stays registered while at least one such node uses it. The
 * picker offers SpaceLogicUnit items grouped with jumpgates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_SelectFleet : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNodeGroupPicker, ILogicNodePicker
{
    public string fleetID = "";
    public string Identifying
    {
        get { return fleetID; }
        set
        {
            // When a registered id is replaced by a different one, the old id is released first
            // through NodeRemoved.
            if (!string.IsNullOrEmpty(fleetID) && FleetMapSelection.Exist(fleetID) && fleetID != value)
            {
                NodeRemoved();
            }
            fleetID = value;
            // Registers the new id unless it is already present, which avoids a duplicate.
            if (!FleetMapSelection.Exist(fleetID))
            {
                FleetMapSelection.Add(fleetID);
            }
        }
    }

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
        {
            return Trl.Get("tEditorError_NotAssignedFleet");
        }
        return "";
    }

    /// <summary>
    /// Counts the A_SelectFleet action nodes in the editor that share this fleet id. The id is
    /// removed from the selection only when exactly one node carries it. For example, with two
    /// nodes on "F1", removing one keeps "F1" registered.
    /// </summary>
    public override void NodeRemoved()
    {
        int count = 0;
        var nodes = LogicEditorManager.GetNodes();
        foreach (var node in nodes)
        {
            var actionN = node.node as ActionNode;
            if (actionN != null)
            {
                var boradcast = actionN.action as A_SelectFleet;
                if (boradcast != null)
                {
                    if (boradcast.fleetID == fleetID)
                    {
                        count++;
                    }
                }
            }
        }
        if (count == 1)
        {
            FleetMapSelection.Remove(fleetID);
        }
    }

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

    public string Title { get { return null; } }

    public Type[] GroupTypes
    {
        get
        {
            return LE_LI_FilteredLogicList.SpaceWithJumpgates;
        }
    }

    public override void LogicAction_Execute()
    {
        FleetMapSelection.Add(fleetID);
    }

    public string Save()
    {
        return fleetID;
    }

    public void Load(string save)
    {
        fleetID = save;
        // Registers on load only in a valid editor; at runtime Execute adds the fleet.
        if (LogicEditorManager.IsValid())
            FleetMapSelection.Add(fleetID);
    }

}
