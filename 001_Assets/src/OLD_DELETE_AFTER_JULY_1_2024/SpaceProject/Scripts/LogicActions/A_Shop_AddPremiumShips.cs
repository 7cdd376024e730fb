/*
 * Fills a dockable unit's ship shop with all premium ships when executed. The editor picker offers
 * only space units whose IsDockable is true, and the chosen unit's identifier is both Identifying
 * and the whole save string.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Shop_AddPremiumShips : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNodePicker, ILogicNodeGroupPicker
{
    public string fleetID = "";

    public string Identifying
    {
        get { return fleetID; }
        set { fleetID = value; }
    }

    public Type PickType => typeof(SpaceLogicUnit);
    /// <summary>
    /// A candidate that isn't an ILogicDockable falls through the null-coalescing to false and is
    /// hidden.
    /// </summary>
    public LE_LI_LogicList.FilterList FilterPickList => id => (id as ILogicDockable)?.IsDockable ?? false;
    public string Title => null;
    public Type[] GroupTypes => LE_LI_FilteredLogicList.DefaultSpaceUnits;

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
            return Trl.Get("tEditorError_NotAssignedFleet");
        return string.Empty;
    }

    public override void LogicAction_Execute()
    {
        ShopManager.AddShipShop(fleetID).AddAllPremiumShips();
    }

    public string Save()
    {
        return fleetID;
    }
    public void Load(string save)
    {
        fleetID = save;
    }
}
