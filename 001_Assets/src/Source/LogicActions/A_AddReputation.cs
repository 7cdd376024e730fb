/*
 * Changes the player's reputation with one nation by amount; eNation.num marks a nation not yet
 * chosen, and ValidateData reports it.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_AddReputation: LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNationRef
{
	public eNation nation = eNation.num;	
	public const string PID = "Nation";
	public int amount;
	
	/// <summary>
	/// Example: nation 3 with amount 5 gives "Nation3:5". The setter drops the "Nation" prefix and
	/// everything from ':' on, so it restores only the nation, never the amount.
	/// </summary>
	public string Identifying { get => PID + ((int)nation).ToString() +":"+amount.ToString(); 
		set => nation = (eNation) int.Parse( value.Substring( PID.Length).Split(':')[0]);}

	public eNation[] NationRef => new eNation[]{nation};

	public override void LogicAction_Execute()
    {
		Reputation.Add( nation, amount);
    }

	public override string ValidateData()
    {
        if (nation == eNation.num)
            return Trl.Get("tEditorError_NotAssignedNation");
        return "";
	}
	
    public string Save()
    {
        return ((int)nation).ToString() +";"+amount.ToString();
    }
    public virtual void Load(string save)
    {
        string[] data = save.Split(';');
        nation = (eNation) int.Parse(data[0]);
        amount = int.Parse(data[1]);
    }
}
