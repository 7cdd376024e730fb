/*
 * Reloads all ammo for free, but only when ReloadAmmo reports that a reload is needed.
 */
using UnityEngine;

[System.Serializable]
public class A_ReloadAllForFree : LogicAction
{
    public override void LogicAction_Execute()
    {
        if(ReloadAmmo.NeedRelad())
            ReloadAmmo.ReloadAllForFree();
    }

    public override string ValidateData()
    {
        return "";
    }

}
