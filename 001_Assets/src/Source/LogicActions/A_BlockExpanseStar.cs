/*
 * Blocks or unblocks one star system in the expanse module. The editor shows the star's name and a
 * stop or tick icon for the block flag.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_BlockExpanseStar : LogicAction, ILogicNodeSerializable, ILogicNodeDisplayName, ILogicNodeDisplayIcon
{
	public string starID = "";   
    public bool block = true;
    
	public string[] DisplayName 
	{
		get 
		{
			var star = SpaceMap.GetStarSystem(starID);
			return star == null ? new string[]{} : new string[]{ star.GetMyName()};
		}
	}

	public Enum LargeIcon => LogicIcons.EditorMain.Constellation;

	public Enum SmallIcon => block ? LogicIcons.Status.StopHand : LogicIcons.Status.Tick;
	
    public override string ValidateData()
    {
		if( string.IsNullOrEmpty( starID))
			return Trl.Get("tEditorError_NotAssignedStar");
		return "";
	}
	
	public override void LogicAction_Execute()
    {
		ExpanseModule.DisableStar( SpaceMap.StarIdFromString(starID), block);
    }

	public string Save()
    {
        // Only a true block flag is written, as "|1". Load treats any string containing '|' as
        // blocked and any string without it as unblocked, so the text after '|' is never read.
        string retVal = starID;
        if(block)
            retVal += "|1";
        return retVal;
    }

    public void Load( string save)
    {
        string[] data = save.Split('|');
        if(data.Length == 1)
        {
            starID = save;
            block = false;
        }
        else
        {
            starID = data[0];
            block = true;
        }
    }
}
