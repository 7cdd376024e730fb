/*
 * Adds an amount of one ware to the shop of the fleet named by fleetID; validation needs both a
 * fleet and a ware other than eWare.num.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Shop_AddWare : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
    public string fleetID;
    public eWare ware;
    public int amount = 10;

    public string Identifying
    {
        get { return fleetID; }
        set { fleetID = value; }
    }

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
            return Trl.Get("tEditorError_NotAssignedFleet");
        if (ware == eWare.num)
            return Trl.Get("tEditorError_NotAssignedWare");
        return string.Empty;
    }

    public override void LogicAction_Execute()
    {
        ShopManager.AddShop(fleetID).Add(ware, amount);
    }

    public string Save()
    {
        // Saved as ware number and amount, e.g. "3;10" with the default amount.
        return (int)ware + ";"
               + amount.ToString();
    }
    public void Load(string save)
    {
        var temp = save.Split(';');
        ware = (eWare)int.Parse(temp[0]);
        amount = int.Parse(temp[1]);
    }
}
