/*
 * Adds an amount to the player's score. The amount is edited through a number picker that refuses
 * negative values, and zero fails validation.
 */
using System;
using UnityEngine;
using LevelEditor;


[Serializable]
public class A_Add_Score : LogicAction, ILogicNodeSerializable, ILogicNodeDisplayName, ILogicNumberPicker, ILogicNodeIdentifying
{
	public int amount;
	public string[] DisplayName {get {return new string[]{amount.ToString()};}}
	public string Title {get {return null;}}
	public string Desc {get {return "tEnterScoreAmount";}}
	public bool AllowNegativeValues => false;
    /// <summary>
    /// The amount serves as both the node's identifying text and its whole save string, and both
    /// are parsed with int.Parse.
    /// </summary>
    public string Identifying { get => amount.ToString(); set => amount = int.Parse(value); }

    public override void LogicAction_Execute()
    {
		Player.AddScore(amount); 
    }

	public override string ValidateData()
    {
        if (amount == 0)
            return Trl.Get("tEditorError_ValueIsZero");
        return "";
	}
	
    public string Save()
    {
        return amount.ToString();
    }
    public void Load(string save)
    {
        amount = int.Parse(save);
    }
}
