/*
 * Offers a fleet for sale at a price by registering the fleet id and price with StationsForSell.
 * The save format is "fleetID;price".
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_FleetPurchasable : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNodeDisplayName
{
    public string fleetID = string.Empty;
    public int price = 0;

    public string Identifying
    {
        get { return fleetID; }
        set
        {
            fleetID = value;
        }
    }

    public string[] DisplayName
    {
        get
        {
             // Shows nothing until a fleet is assigned. After that it shows the editor item's name
             // and the price.
             if (string.IsNullOrEmpty(fleetID))
                return new string[0];

            return new string[] { LogicEditorManager.GetItem(fleetID).Name, price.ToString() };
        }
    }

    public override string ValidateData()
    {
        return string.IsNullOrEmpty(fleetID) ? Trl.Get("tEditorError_NotAssignedFleet") : "";
    }

    public override void LogicAction_Execute()
    {
        StationsForSell.Add(fleetID, price);
    }

    public string Save()
    {
        return string.Format("{0};{1}", fleetID, price);
    }

    public void Load(string save)
    {
        var arr = save.Split(';');
        fleetID = arr[0];
        // A missing or non-numeric price section makes Load throw.
        price = int.Parse(arr[1]);
    }

}
