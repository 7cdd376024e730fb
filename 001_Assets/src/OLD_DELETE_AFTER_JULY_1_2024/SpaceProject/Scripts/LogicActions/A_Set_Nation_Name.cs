/*
 * Renames a nation when the logic graph runs this action, and lets the level editor check, store
 * and identify it. The nation is kept as its integer enum value, so Save with Load and GetID with
 * SetID form two round trips over the same fields.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Set_Nation_Name : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
    public eNation nation;
    public string nationName;

    public string Name => nationName;

    /// <summary>
    /// Identifying is PID followed by the enum number, so nation 3 gives "Nation3"; SetID strips
    /// the PID length before parsing the rest.
    /// </summary>
    public string PID => "Nation";
    public string Identifying
    {
        get => GetID();
        set => SetID(value);
    }

    public override void LogicAction_Execute()
    {
        Nations.SetName(nation, nationName);
    }

    public override string ValidateData()
    {
        // Outside a valid editor session validation always passes.
        if (!LogicEditorManager.IsValid())
            return string.Empty;
        if (nation == eNation.num)
            return Trl.Get("tEditorError_NotAssignedNation");
        if (string.IsNullOrEmpty(nationName))
            return Trl.Get("tEditorError_EmptyText");
        return string.Empty;
    }

    public string Save()
    {
        return (int)nation + ";" + nationName;
    }

    public void Load(string save)
    {
        var temp = save.Split(';');

        nation = (eNation)int.Parse(temp[0]);
        nationName = temp[1];
    }
    public void SetID(string id)
    {
        nation = (eNation)int.Parse(id.Substring(PID.Length));
    }

    public string GetID()
    {
        return PID + (int)nation;
    }

    public void Removed()
    {
    }
}
