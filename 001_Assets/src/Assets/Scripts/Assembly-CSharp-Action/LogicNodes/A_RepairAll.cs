/*
 * Repairs everything for free when run; the action has no data to validate.
 */
using UnityEngine;
[System.Serializable]
public class A_RepairAll : LogicAction
{
    public override void LogicAction_Execute()
    {
        RepairAll.RepairAllForFree();
    }

    public override string ValidateData()
    {
        return "";
    }

}
