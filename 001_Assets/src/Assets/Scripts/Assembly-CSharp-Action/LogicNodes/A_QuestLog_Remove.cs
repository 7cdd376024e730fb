/*
 * Removes the quest log entry whose ID is picked from A_QuestLog_Add nodes. The ID is both the
 * identifying value and the save string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_QuestLog_Remove : LogicAction, ILogicNodeSerializable, ILogicNodePicker, ILogicNodeIdentifying
{
    public string ID;

    public string Identifying
    {
        get { return ID; }
        set
        {
            ID = value;
        }
    }


    public Type PickType
    {
        get
        {
            return typeof(A_QuestLog_Add);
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

    public override void LogicAction_Execute()
    {
        // An empty ID skips the removal, and validation reports it as unassigned.
        if (!string.IsNullOrEmpty(ID))
            QuestLog.Remove(ID);
    }

    public override string ValidateData()
    {
        return string.IsNullOrEmpty(ID) ? Trl.Get("tEditorError_NotAssignedLog") : "";
    }

    public string Save()
    {
        return ID;
    }

    public void Load(string save)
    {
        ID = save;
    }
}
