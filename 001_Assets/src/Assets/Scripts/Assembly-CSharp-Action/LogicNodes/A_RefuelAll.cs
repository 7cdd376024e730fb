/*
 * Refuels everything for free when run; the action has no data to validate.
 */
using UnityEngine;
[System.Serializable]
public class A_RefuelAll : LogicAction
{
    public override void LogicAction_Execute()
    {
        RefuelAll.RefuelAllForFree();
    }

    public override string ValidateData()
    {
        return "";
    }

}
