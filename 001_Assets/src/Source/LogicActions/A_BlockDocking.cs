/*
 * Adds the chosen fleet's ID to DockingPermission at run time; the save string is just that ID.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_BlockDocking : LogicAction, ILogicNodeSerializable, ILogicNodePicker, ILogicNodeIdentifying
{
	public string fleetID;
    public string Identifying { get => fleetID; set => fleetID = value; }

	public Type PickType => typeof(ILogicDockable);

	/// <summary>
	/// The picker lists only ILogicDockable entities whose IsDockable is true, and the cast relies
	/// on every listed item implementing that interface.
	/// </summary>
	public LE_LI_LogicList.FilterList FilterPickList => new LE_LI_LogicList.FilterList( 
        (ILogicIdentifiable id)=>{ return (id as ILogicDockable).IsDockable; });
	public string Title => null;
	
    public override string ValidateData()
    {
		if( string.IsNullOrEmpty( fleetID))
			return Trl.Get("tEditorError_NotAssignedFleet");
		return "";
	}
	
    public override void LogicAction_Execute()
    {
        DockingPermission.Add( fleetID);
    }

    public string Save()
    {
        return fleetID;
    }

    public void Load(string save)
    {
        fleetID = save;
    }
}
