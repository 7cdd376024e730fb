/*
 * Repairs, refuels and reloads everything for free. The reload runs unconditionally, with no need
 * check.
 */
using UnityEngine;

[System.Serializable]
public class A_SetupAllFull : LogicAction
{
    public override void LogicAction_Execute()
    {
        RepairAll.RepairAllForFree();
        RefuelAll.RefuelAllForFree();
        ReloadAmmo.ReloadAllForFree();
    }

    public override string ValidateData()
    {
        return "";
    }
    
}
