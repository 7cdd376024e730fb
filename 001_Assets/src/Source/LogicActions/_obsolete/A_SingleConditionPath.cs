/*
 * Groups logic nodes by a shared integer ID. When executed, it deactivates every node in
 * LogicManager's list that holds an A_SingleConditionPath with the same ID, including its own node
 * if that node is listed. ID 0 does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_SingleConditionPath : LogicAction, ILogicNodeSerializable
{
    public int ID = 0;

    public string Save()
    {
        return ID.ToString();
    }

    public void Load(string save)
    {
        ID = int.Parse(save);
    }

    public override void LogicAction_Execute()
    {
        if (ID == 0)
            return;

        List<LogicNode> nodes = LogicManager.GetNodes();
        if (nodes == null)
            return;
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            for (int j = nodes[i].actions.Count - 1; j >= 0; j--)
            {
                A_SingleConditionPath sc = nodes[i].actions[j] as A_SingleConditionPath;
                if (sc != null && sc.ID == ID)
                {
                    nodes[i].isActive = false;
                    // One match is enough to deactivate a node, so the inner loop stops and the
                    // next node is checked.
                    break;
                }
            }
        }
    }
}
