/*
 * Turns the expanse module off when run; the action has no data to validate.
 */
using UnityEngine;
[System.Serializable]
public class A_DisableAutoExpanse : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }
    public override void LogicAction_Execute()
    {
        ExpanseModule.Disable();
    }
}
