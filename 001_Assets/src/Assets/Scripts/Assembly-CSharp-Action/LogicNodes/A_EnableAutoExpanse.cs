/*
 * Turns the expanse module on when run; the action has no data to validate.
 */
using UnityEngine;
[System.Serializable]
public class A_EnableAutoExpanse : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }
    public override void LogicAction_Execute()
    {
        ExpanseModule.Enable();
    }
}
