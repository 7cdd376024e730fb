using UnityEngine;
/// <summary>
/// Turns the war off. The node carries no data.
/// </summary>
[System.Serializable]
public class A_EndWar : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }
    public override void LogicAction_Execute()
    {
        War.Disable();
    }
}
