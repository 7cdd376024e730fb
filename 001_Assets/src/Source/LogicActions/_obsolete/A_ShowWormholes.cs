/*
 * Reveals wormholes through SpaceMap.ShowWormholes when executed; it has no data and always passes
 * validation.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_ShowWormholes : LogicAction
{
    public override string ValidateData()
    {
        return string.Empty;
    }

    public override void LogicAction_Execute()
    {
        SpaceMap.ShowWormholes();
    }
}
