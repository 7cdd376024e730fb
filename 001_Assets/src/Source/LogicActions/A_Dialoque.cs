/*
 * Shows a dialogue text, either queued as a notification or as a modal dialog that holds the logic
 * until it closes. The text is kept in LogicEditorDialogs under textID and read at run time
 * through Campaign.GetDialogueText. Removing the node deletes its text, and cloning copies the
 * source's text under this node's own ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Dialoque : LogicAction, ILogicNodeSerializable, ILogicIdentifiable, ILogicNodeIdentifying, ILogicClonable<A_Dialoque>
{
	public string textID;
    public bool useNotification;

    public string Name { 
		get {
			var text = LogicEditorDialogs.Get(textID);
			if(string.IsNullOrEmpty(text))
				return string.Empty;
			// The name is the text after the first line, so a one-line text gives an empty name
			// and the leading newline becomes a space. Example: "Title\nHello \#1" gives " Hello
			// #1".
			int i = text.IndexOf('\n'); 
			if(i == -1) 
				return string.Empty;
			return text.Substring(i).Replace('\n', ' ').Replace("\\#", "#");
		}
        set {} 
        }
	public string PID => string.Empty;
    public virtual string Identifying { get; set; }

	public override void LogicAction_Execute()
    {
        if(useNotification)
			DialogueHolder.Add( Campaign.GetDialogueText(textID));
        else
            ShowDialog();
    }

    public void ShowDialog()
    {
        LogicManager.RunCoroutine( Show());
    }
    protected virtual IEnumerator Show()
    {
        // Waits for any dialog already open, shows this one, waits for it to close, then saves the
        // player and steps the logic. The next logic step therefore runs only after the dialog is
        // dismissed.
        while (Dialogue.IsVisible())
            yield return null;
        Dialogue.Show( Campaign.GetDialogueText(textID));
        
        while (Dialogue.IsVisible())
            yield return null;

        DevLog.Log("Game: after dialogue->Save");
        Player.Save();
        LogicManager.StepLogic();
    }

	public override string ValidateData()
    {
        if(!LogicEditorManager.IsValid()) {return "";}
        
        if(string.IsNullOrEmpty(textID) || LogicEditorDialogs.Get(textID).Length == 0)
            return Trl.Get("tEditorError_EmptyText");
		return "";
	}

    public virtual string Save()
    {
        return textID+"|"+(useNotification ? "1" : "0");
    }

    public virtual void Load(string save)
    {
        string[] data = save.Split('|');
        // A string without '|' loads as textID alone, with notifications off.
        if(data.Length == 1)
        {
            textID = save;
            useNotification = false;
        }
        else
        {
            textID = data[0];
            useNotification = data[1] == "1" ? true : false;
        }
    }
    public void SetID(string id)			{ textID = id; }
	public string GetID()					{return textID;} 
	public void Removed()
	{
		LogicEditorDialogs.Remove( textID);
	}

    public void CloneFrom(A_Dialoque obj)
    {
        // The source's text is stored under this node's current textID; this node's textID itself
        // is not changed.
        string text = Campaign.GetDialogueText(obj.textID);
        LogicEditorDialogs.Set( this.textID, text);
    }

    public void CloneFrom(ILogicEntity obj) => CloneFrom( obj as A_Dialoque);
}
