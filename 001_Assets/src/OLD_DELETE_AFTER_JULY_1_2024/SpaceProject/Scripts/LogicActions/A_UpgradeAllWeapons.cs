/*
 * Runs UpgradeAll's free weapon upgrade when executed; having no settings, it always passes
 * validation.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_UpgradeAllWeapons : LogicAction
{
    public override void LogicAction_Execute()
    {
        UpgradeAll.UpgradeAllWeaponsForFree();
    }

    public override string ValidateData()
    {
        return string.Empty;
    }
}
