/*
 * Runs UpgradeAll's free speed upgrade when executed; having no settings, it always passes
 * validation.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_UpgradeAllSpeed : LogicAction
{
    public override void LogicAction_Execute()
    {
        UpgradeAll.UpgradeAllSpeedForFree();
    }

    public override string ValidateData()
    {
        return string.Empty;
    }
}
