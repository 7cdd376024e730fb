/*
 * Uses the same editor data as A_BlockDocking, but removes the fleet ID from DockingPermission.
 */
using System;
using LevelEditor;

[Serializable]
public class A_BlockDockingRemove : A_BlockDocking
{
    public override void LogicAction_Execute()
    {
        DockingPermission.Remove( fleetID);
    }
}
