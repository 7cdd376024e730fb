/*
 * Logic-editor action that passes a set gold amount to GoldManager.Add when executed, negative
 * amounts allowed; Save, Load and Identifying all use the plain integer text.
 */
using UnityEngine;
using System;
using LevelEditor;

[Serializable]
public class A_AddGold : LogicAction, ILogicNodeSerializable, ILogicNumberPicker, ILogicNodeIdentifying
{
	public int goldAmount;
	
	public string Title
	{
		get { return null; }
	}

	public string Identifying
	{
		get { return goldAmount.ToString(); }
		set { goldAmount = int.Parse(value); }
	}

	public string Desc
	{
		get { return "tEnterGoldAmount"; }
	}
	
	public bool AllowNegativeValues
	{
		get { return true; }
	}

	public override void LogicAction_Execute()
	{
		GoldManager.Add( goldAmount );
	}
	
	public override string ValidateData()
	{
		// Zero is rejected; an empty string means the data is valid.
		if ( goldAmount == 0 )
			return Trl.Get("tEditorError_ValueIsZero");

		return "";
	}

	public string Save()
	{
		return goldAmount.ToString();
	}

	public void Load(string save)
	{
		goldAmount = int.Parse(save);
	}
}
