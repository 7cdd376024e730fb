/*
 * Activates the map tutorial when run; the action has no data to validate.
 */
using UnityEngine;

[System.Serializable]
public class A_EnableMapTutorial : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }
    public override void LogicAction_Execute()
    {
        Tutorial.ActivateMap();
    }
}
