/*
 * Sets the ship price percentage of a fleet's ship shop when executed, and shows the fleet name
 * with a discount in the editor.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Shop_ShipPrice : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNodeDisplayName
{
    public string fleetID = string.Empty;
    public int pricePercent = 100;

    public string Identifying
    {
        get { return fleetID; }
        set { fleetID = value; }
    }

    public string[] DisplayName
    {
        get
        {
            if (string.IsNullOrEmpty(fleetID))
                return new string[] { string.Empty };
            // The second entry is the discount, 100 minus pricePercent, so 80 shows as "20%"; with
            // no fleet only one empty entry is returned.
            return new string[] { LogicEditorManager.GetItem(fleetID).Name, (100 - pricePercent).ToString() + "%" };
        }
    }

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
            return Trl.Get("tEditorError_NotAssignedFleet");
        return string.Empty;
    }

    public override void LogicAction_Execute()
    {
        ShopManager.AddShipShop(fleetID).SetShipPricePercent(pricePercent);
    }

    public string Save()
    {
        // An id followed by ";80" splits back into fleetID and pricePercent in Load.
        return fleetID + ";" + pricePercent.ToString();
    }
    public void Load(string save)
    {
        var temp = save.Split(';');
        fleetID = temp[0];
        pricePercent = int.Parse(temp[1]);
    }
}
