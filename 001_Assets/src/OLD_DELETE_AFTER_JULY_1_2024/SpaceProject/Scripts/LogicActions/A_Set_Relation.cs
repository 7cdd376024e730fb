/*
 * Makes two nations enemies or neutral toward each other when executed, with editor validation, a
 * semicolon save format and a colon-joined identifier.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Set_Relation : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNationRef
{
    public eNation nationA = eNation.num;
    public eNation nationB = eNation.num;
    public bool enemy = true;

    public string Identifying
    {
        // For nations 2 and 5 this yields "Nation2:Nation5".
        get { return "Nation" + (int)nationA + ":" + "Nation" + (int)nationB; }
        set
        {
            // The setter accepts the colon form or a single "NationN" id; the single form only
            // assigns nationA and leaves nationB as it was.
            if (value.Contains(":"))
            {
                string[] values = value.Split(':');
                nationA = (eNation)int.Parse(values[0].Substring("Nation".Length));
                nationB = (eNation)int.Parse(values[1].Substring("Nation".Length));
            }
            else
            {
                nationA = (eNation)int.Parse(value.Substring("Nation".Length));
            }
        }
    }

    /// <summary>
    /// Both nations are exposed, including eNation.num while still unassigned.
    /// </summary>
    public eNation[] NationRef => new eNation[] { nationA, nationB };

    public override void LogicAction_Execute()
    {
        if (enemy)
            Nations.SetEnemy(nationA, nationB);
        else Nations.SetNeutral(nationA, nationB);
    }

    public override string ValidateData()
    {
        if (nationA == eNation.num)
            return Trl.Get("tEditorError_NotAssignedNation");
        if (nationB == eNation.num)
            return Trl.Get("tEditorError_NotAssignedNation");
        return string.Empty;
    }

    public string Save()
    {
        // Written as nationA;nationB;flag, e.g. "2;5;1" for enemies; Load treats any nonzero flag
        // as true.
        return (int)nationA + ";"
               + (int)nationB + ";"
               + (enemy ? 1 : 0);
    }

    public virtual void Load(string save)
    {
        var temp = save.Split(';');

        nationA = (eNation)int.Parse(temp[0]);
        nationB = (eNation)int.Parse(temp[1]);
        enemy = int.Parse(temp[2]) == 0 ? false : true;
    }
}
