/*
 * Adds or removes copies of one player ship type in a fleet's ship shop, with the count taken from
 * amount.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Shop_AddShip : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
    public string fleetID;
    public ePlayerShip ship;
    public int amount = 1;

    public string Identifying
    {
        get { return fleetID; }
        set { fleetID = value; }
    }

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
            return Trl.Get("tEditorError_NotAssignedFleet");
        return string.Empty;
    }

    public override void LogicAction_Execute()
    {
        // A positive amount adds that many ships and a negative one removes its absolute value, so
        // -2 calls RemoveShip twice; zero returns before AddShipShop is called.
        if (amount == 0)
            return;

        ShipShop shop = ShopManager.AddShipShop(fleetID);
        if (amount > 0)
        {
            for (int i = 0; i < amount; i++)
                shop.AddShip(ship);
        }

        if (amount < 0)
        {
            for (int i = 0; i < -amount; i++)
                shop.RemoveShip(ship);
        }
    }

    public string Save()
    {
        // Saved as ship number and amount, e.g. "4;-2".
        return (int)ship + ";"
               + amount.ToString();
    }
    public void Load(string save)
    {
        var temp = save.Split(';');
        ship = (ePlayerShip)int.Parse(temp[0]);
        amount = int.Parse(temp[1]);
    }
}
