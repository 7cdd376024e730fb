/*
 * Sets the active state of another logic node by id, and with force also changes its disabled
 * flag.
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_Node_Activate : LogicAction, ILogicNodeSerializable
{
    public int id;
    public bool setTo = true;
    public bool force = false;

    public override void LogicAction_Execute()
    {
        var node = LogicManager.GetNode(id);
        // A disabled node's isActive changes only when force is set; an enabled node always takes
        // setTo.
        if ((node.disabled && force) || !node.disabled)
        {
            node.isActive = setTo;
        }
        if (force)
        {
            // With force, setTo true re-enables the node and setTo false disables it.
            node.disabled = !setTo;
        }
    }

    public override string ValidateData()
    {
        return "";
    }

    public string Save()
    {
        // Saved as "id|1" or "id|0"; force is not part of the save string.
        return id + "|" + (setTo ? "1" : "0");
    }

    public void Load(string save)
    {
        if (string.IsNullOrEmpty(save)) return;
        var data = save.Split('|');
        id = int.Parse(data[0]);
        setTo = int.Parse(data[1]) == 0 ? false : true;
    }

    public void LinkDataViaConnections()
    {
        // Relinks only when an id is already assigned, taking the first outgoing connection's
        // node.
        if (id == 0)
            return;

        if (Node.node.next.Count == 0)
            return;

        id = Node.node.next[0].logicNode.id;
    }
}
