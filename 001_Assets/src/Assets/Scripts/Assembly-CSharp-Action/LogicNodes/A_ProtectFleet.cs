/*
 * Adds a picked space unit's id to ProtectFleet when run. In the editor the picker offers
 * SpaceLogicUnit items grouped by the default space unit types, and the id is both the identifying
 * value and the save string.
 */
using System;
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_ProtectFleet : LogicAction, ILogicNodeGroupPicker, ILogicNodePicker, ILogicNodeIdentifying, ILogicNodeSerializable
{
    public string ID = string.Empty;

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

    public string Identifying
    {
        get
        {
            return ID;
        }

        set
        {
            ID = value;
        }
    }

    public Type[] GroupTypes
    {
        get
        {
            return LE_LI_FilteredLogicList.DefaultSpaceUnits;
        }
    }

    public string Save()
    {
        return ID;
    }

    public void Load(string save)
    {
        ID = save;
    }



    public override void LogicAction_Execute()
    {
        // An unassigned id does nothing.
        if (string.IsNullOrEmpty(ID))
            return;
        ProtectFleet.Add(ID);
    }
}
