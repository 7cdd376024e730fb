/*
 * Resets the whole quest log when run; the action has no data to validate.
 */
using UnityEngine;
[System.Serializable]
public class A_QuestLog_ClearAll : LogicAction
{
    public override void LogicAction_Execute()
    {
        QuestLog.Reset();
    }

    public override string ValidateData()
    {
        return "";
    }
}
