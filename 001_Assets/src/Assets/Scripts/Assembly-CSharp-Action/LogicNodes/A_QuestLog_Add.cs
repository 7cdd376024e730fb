/*
 * Adds a quest log entry under ID with its text when run. Only the ID is saved; Load fetches the
 * text again through Campaign.GetText. Name maps to the text, and PID "Q" is returned for this
 * kind of entry.
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_QuestLog_Add : LogicAction, ILogicNodeSerializable, ILogicIdentifiable, ILogicNodeIdentifying, ILogicNodeLiveable
{
    public string ID;
    public string text = "";

    public string Name
    {
        get
        {
            return text;
        }
        set
        {
            text = value;
        }
    }

    public string PID
    {
        get
        {
            return "Q";
        }
    }

    public string Identifying
    {
        get
        {
            return GetID();
        }
        set
        {
            SetID(value);
        }
    }

    public LifetimeType LifetimeType
    {
        get
        {
            return LifetimeType.Lifetime;
        }
    }


    public override string ValidateData()
    {
        // Outside a valid editor, validation always passes. In the editor the text must not be
        // empty.
        if (!LogicEditorManager.IsValid())
            return "";

        if (string.IsNullOrEmpty(text))
            return Trl.Get("tEditorError_EmptyText");

        return "";
    }

    public override void LogicAction_Execute()
    {
        QuestLog.Add(ID, text);
    }

    public string Save()
    {
        return ID;
    }

    public void Load(string save)
    {
        ID = save;
        // The text is read back from campaign texts by ID, so it follows whatever the campaign
        // stores for that ID.
        text = Campaign.GetText(ID);
    }

    public void SetID(string id)
    {
        ID = id;
    }

    public string GetID()
    {
        return ID;
    }

    /// <summary>
    /// Does nothing when the node is removed.
    /// </summary>
    public void Removed()
    {

    }
}
