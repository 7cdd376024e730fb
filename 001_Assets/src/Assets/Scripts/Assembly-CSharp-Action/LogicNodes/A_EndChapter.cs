/*
 * Finishes a chapter whose id is picked in the editor from A_BeginChapter nodes, such as "CH3".
 * The id serves both as the identifying value and as the whole save string.
 */
using UnityEngine;

[System.Serializable]
public class A_EndChapter : LogicAction, LevelEditor.ILogicNodeIdentifying, LevelEditor.ILogicNodePicker, LevelEditor.ILogicNodeSerializable
{
    public string ID = string.Empty;

    public string Identifying
    {
        get { return ID; }
        set
        {
            ID = value;
        }
    }


    public System.Type PickType
    {
        get
        {
            return typeof(A_BeginChapter);
        }
    }

    public LevelEditor.LE_LI_LogicList.FilterList FilterPickList
    {
        get
        {
            return null;
        }
    }

    public string Title { get { return null; } }

    public override void LogicAction_Execute()
    {
        // An unassigned chapter does nothing.
        if (string.IsNullOrEmpty(ID))
            return;

        // Drops the "CH" prefix and parses the rest, so "CH3" finishes chapter 3. Any other text
        // after the prefix makes int.Parse throw.
        int parsedID = int.Parse(ID.Substring("CH".Length));
        Player.FinishChapter(parsedID);
    }

    public override string ValidateData()
    {
        if (!LogicEditorManager.IsValid())
        {
            return "";
        }
        // Outside a valid editor, or with no node list, validation passes. Otherwise a matching
        // A_BeginChapter identifier must exist.
        var nodes = LogicEditorManager.GetNodes();
        if (nodes == null)
            return "";
        foreach (var el in nodes)
        {
            var chapter = el.LogicRef as A_BeginChapter;
            if (chapter != null)
            {
                if (Identifying == chapter.Identifying)
                {
                    return "";
                }
            }
        }
        return Trl.Get("tEditorError_NotFoundBeginChapter");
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
