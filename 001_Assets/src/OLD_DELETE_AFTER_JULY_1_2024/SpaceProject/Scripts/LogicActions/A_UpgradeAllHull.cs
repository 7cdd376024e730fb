/*
 * Runs UpgradeAll's free hull upgrade when executed; having no settings, it always passes
 * validation.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_UpgradeAllHull : LogicAction
{
    public override void LogicAction_Execute()
    {
        UpgradeAll.UpgradeAllHullForFree();
    }

    public override string ValidateData()
    {
        return string.Empty;
    }
}
