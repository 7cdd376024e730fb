/*
 * Deletes the fleet picked from A_CreateFleet nodes; no filter is applied to the pick list.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_DestroyFleet : LogicAction, ILogicNodeSerializable, ILogicNodePicker, ILogicNodeIdentifying
{
	public string fleetID;
	public string Identifying { get => fleetID; set => fleetID = value; }

	public Type PickType => typeof(A_CreateFleet);

	public LE_LI_LogicList.FilterList FilterPickList => null;
	public string Title => null;

	public override string ValidateData()
    {
		if( string.IsNullOrEmpty( fleetID))
			return Trl.Get("tEditorError_NotAssignedFleet");
		return "";
	}
	
    public override void LogicAction_Execute()
    {
		Fleet toKill = FleetManager.GetFleetFromAllSystems( fleetID);
		// A fleet that no longer exists in any system is skipped without a message.
		if( toKill == null) return;
        toKill.Delete();
    }

    public string Save()
    {
        // The save string is only the fleet ID.
        return fleetID;
    }

    public void Load(string save)
    {
        fleetID = save;
    }
}
