/*
 * Hides the wormholes on the space map when run; the action has no data to validate.
 */
using UnityEngine;

[System.Serializable]
public class A_HideWormholes : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }

    public override void LogicAction_Execute()
    {
        SpaceMap.HideWormholes();
    }
}
