/*
 * Activates the tutorial when run; the action has no data to validate.
 */
using UnityEngine;
[System.Serializable]
public class A_EnableTutorial : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }
    public override void LogicAction_Execute()
    {
        Tutorial.Activate();
    }
}
