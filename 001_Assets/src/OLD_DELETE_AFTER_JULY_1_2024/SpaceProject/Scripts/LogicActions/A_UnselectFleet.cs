/*
 * Removes a fleet from the map selection set when executed, and in the editor keeps
 * FleetMapSelection in step with the graph. Whenever the fleet changes or the node is removed, it
 * counts the A_SelectFleet and A_UnselectFleet nodes for that fleet and keeps the fleet selected
 * only while selects outnumber unselects. The picker offers fleets already selected, plus the
 * current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_UnselectFleet : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNodePicker, ILogicNodeGroupPicker
{
    public string fleetID = "";

    public string Identifying
    {
        get { return fleetID; }
        set
        {
            // When switching away from a selected fleet, that old fleet is recounted first; after
            // the assignment the new fleet is recounted.
            if (!string.IsNullOrEmpty(fleetID) && FleetMapSelection.Exist(fleetID) && fleetID != value)
                UpdateSelection(0);

            fleetID = value;
            UpdateSelection(0);
        }
    }

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
            return Trl.Get("tEditorError_NotAssignedFleet");
        return string.Empty;
    }

    /// <summary>
    /// countU is a starting offset for the unselect count. NodeRemoved passes -1 to cancel this
    /// node's own count, so one select plus this node gives 1 &gt; 0 and the fleet stays selected.
    /// </summary>
    private void UpdateSelection(int countU)
    {
        int scount = 0;

        // Zähle die selekten
        foreach (var node in LogicEditorManager.GetNodes())
        {
            LevelEditor.ActionNode actionNode = node.node as LevelEditor.ActionNode;
            if (actionNode != null)
            {
                A_SelectFleet selectAction = actionNode.action as A_SelectFleet;

                if (selectAction != null && selectAction.fleetID == fleetID)
                    scount++;

                A_UnselectFleet unselectAction = actionNode.action as A_UnselectFleet;

                if (unselectAction != null && unselectAction.fleetID == fleetID)
                    countU++;
            }
        }

        if (scount > countU)
        {
            FleetMapSelection.Add(fleetID);
        }
        else
        {
            FleetMapSelection.Remove(fleetID);
        }
    }
    public override void NodeRemoved()
    {
        UpdateSelection(-1);
    }

    public Type PickType => typeof(SpaceLogicUnit);
    public LE_LI_LogicList.FilterList FilterPickList => id => FleetMapSelection.Exist(id.Identifying) || (!string.IsNullOrEmpty(id.Identifying) && id.Identifying == Identifying);
    public string Title => null;
    public Type[] GroupTypes => LE_LI_FilteredLogicList.SpaceWithJumpgates;

    public override void LogicAction_Execute()
    {
        FleetMapSelection.Remove(fleetID);
    }

    public string Save()
    {
        return fleetID;
    }

    public void Load(string save)
    {
        fleetID = save;
        // In the editor, loading removes the fleet from the map selection right away.
        if (LogicEditorManager.IsValid())
            FleetMapSelection.Remove(fleetID);
    }
}
