/*
 * Clears all three Quest job flags (trans, security, syndicate) when run; the action has no data.
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_DisableStationJobs : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }
    public override void LogicAction_Execute()
    {
        Quest.trans = false;
        Quest.security = false;
        Quest.syndicate = false;
    }
}
