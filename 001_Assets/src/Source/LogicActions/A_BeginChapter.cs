/*
 * Starts a numbered chapter at run time, taking the number from an ID of the form "CH" plus
 * digits. In the editor it must be paired with an A_EndChapter that has the same ID. Removing it
 * deletes that end node and renumbers later chapters so the numbering has no gaps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_BeginChapter : LogicAction, ILogicIdentifiable, ILogicNodeIdentifying, ILogicNodeLiveable, ILogicNodeSerializable
{
	public string ID = string.Empty;
	public string Name { get => ID.Substring( "CH".Length); set{} }
    public string PID => "CH";
	public string Identifying {get => GetID(); set => SetID(value);}
	public LifetimeType LifetimeType => LifetimeType.Lifetime;

    public override void LogicAction_Execute()
    {
		Player.StartChapter(LogicHelper.PIDToInt( this));
    }

	public override string ValidateData()
    {
        string str = "";

        if(!LogicEditorManager.IsValid()) {return "";}

        bool isCorrectEnd = false;

        // A single matching A_EndChapter anywhere among the nodes is enough to pass.
        foreach(var node in LogicEditorManager.GetNodes())
        {
            if(node.LogicRef is A_EndChapter edn)
            {
                if(Identifying == edn.Identifying)
                    isCorrectEnd = true;
            }
        }

        if(!isCorrectEnd)
            str = Trl.Get("tEditorError_NotFoundEndChapter");

        return str;
    }

    public void SetID(string id)
	{
		ID = id;
	}

	public string GetID()
	{
		return ID;
	}
	
    public void Removed()
    {
		do
		{
            // The begin-chapter registry is cleared first and then rebuilt below from the
            // renumbered nodes.
            LogicEditorManager.ClearItems(typeof(A_BeginChapter));
            
            int removedIndex = LogicHelper.PIDToInt( this);
            
            // переименовываем наши главы и завершения глав
            List<LogicEditorNode> nodes = LogicEditorManager.GetNodes();
            // Walking backwards keeps lower indices valid when RemoveNode drops the current node.
            // Example: with removedIndex 2 and chapters CH1–CH4, the CH2 end node is deleted, and
            // CH3 and CH4 become CH2 and CH3 for both begins and ends.
            for(int i=nodes.Count-1; i>=0; i--)
            {
                ILogicEntity obj = nodes[i].LogicRef;
                if(obj is A_EndChapter)
                {
                    A_EndChapter end = obj as A_EndChapter;
                
                    int chapterNumber = int.Parse(end.ID.Substring( "CH".Length));
                    if(end.ID == this.ID)   // попали в удаляемое завершение главы
                        LogicEditorManager.RemoveNode( nodes[i]);
                    else
                        if(chapterNumber > removedIndex)
                            end.ID = "CH" + (chapterNumber-1);
                }
                else if(obj is A_BeginChapter)
                {
                    A_BeginChapter begin = (A_BeginChapter)obj;
                    int chapterNumber = LogicHelper.PIDToInt( begin);
                    if(chapterNumber > removedIndex) 
                        begin.ID = "CH" + (chapterNumber-1);
                    
                    // Every begin chapter still among the nodes is re-registered, whether or not
                    // it was renumbered.
                    LogicEditorManager.RegisterItem(begin);
                }
            }
            
            // обновляем заголовки
            for(int i=nodes.Count-1; i>=0; i--)
            {
                ILogicEntity obj = nodes[i].LogicRef;
                if((obj is A_EndChapter) || (obj is A_BeginChapter))
                {
                    obj.Node.UpdateTitle();
                }
            }
		}while(false);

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
