/*
 * Records a color override for one fleet, keyed by nation, in FleetColor; both fleet and nation
 * must be set.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_ChangeFleetColor : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
	public string fleetID = "";
	public eNation nation = eNation.num;

	/// <summary>
	/// Example: fleet "F7" with nation 2 gives "F7:Nation2". The setter keeps only the part before
	/// ':', so the nation is not restored.
	/// </summary>
	public string Identifying { get => fleetID+":"+"Nation"+((int)nation).ToString(); set => fleetID = value.Split(':')[0]; }

    public override string ValidateData()
    {
		if( string.IsNullOrEmpty( fleetID))
			return Trl.Get("tEditorError_NotAssignedFleet");
		if (nation == eNation.num)
			return Trl.Get("tEditorError_NotAssignedNation");
		return "";
	}
	
    public override void LogicAction_Execute()
    {
        FleetColor.Add( fleetID, nation);
    }

    public string Save()
    {
        return fleetID+"|"+((int)nation).ToString();
    }

    public void Load(string save)
    {
        string[] data = save.Split('|');
        fleetID = data[0];       
        nation = (eNation) int.Parse(data[1]);
    }
}
