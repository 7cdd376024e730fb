/*
 * Switches the war state on at run time; it needs no data.
 */
using System;

[Serializable]
public class A_BeginWar : LogicAction
{
    public override string ValidateData()
    {
        return "";
    }
    
    public override void LogicAction_Execute()
    {
        War.Enable();
    }
}
