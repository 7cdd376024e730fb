/*
 * A delivery job for the transport side. Generate picks a random trade station and ware and prices
 * the job from reputation and the ware's price. IsFinished waits until the player is docked there
 * with the warehouse closed and some of that ware aboard. Close then pays per unit up to maxCargo,
 * removes the cargo and grants one reputation point. The fields are saved as a '|' separated
 * string whose first field is the quest type that QuestFactory reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestCargo : IQuest
{
    public void LoadFromString(string s)
    {
        string[] parts = s.Split('|', StringSplitOptions.None);
        // Field 0 is the type read by QuestFactory. Field 5 is optional, and without it maxCargo
        // keeps its default of 10.
        this.goldReward = int.Parse(parts[1]);
        this.destinationFleetID = parts[2];
        this.cargo = (eWare)int.Parse(parts[3]);
        this.nation = (eNation)int.Parse(parts[4]);
        if (parts.Length > 5)
	{
            this.maxCargo = int.Parse(parts[5]);
	}
    }

    public string GetSaveString()
    {
        return ((int)this.qType).ToString() + "|" + this.goldReward.ToString() + "|" + this.destinationFleetID + "|" + ((int)this.cargo).ToString() + "|" + ((int)this.nation).ToString() + "|" + this.maxCargo.ToString();
    }

    public int GetReward()
    {
        // Skill modifiers are applied on each call, so the shown price and the payout use the same
        // per-unit figure.
        return Skills.GetModifiedQuestReward(this.goldReward);
    }

    public bool CanDoubleReward()
    {
        return false;
    }

    public bool Generate()
    {
        FleetManager.GetAllFleets();
        this.nation = eNation.transport;
        List<Fleet> allNonPlayerStationsForTrade = QuestHelper.GetAllNonPlayerStationsForTrade();
        if (allNonPlayerStationsForTrade.Count < 1)
	{
            return false;
	}
        Fleet fleet = allNonPlayerStationsForTrade[UnityEngine.Random.Range(0, allNonPlayerStationsForTrade.Count)];
        this.destinationFleetID = fleet.GetID();
        // Range with int bounds excludes 15, giving ware values 10 to 14.
        this.cargo = (eWare)UnityEngine.Random.Range(10, 15);
        int num = 10 + 1;
        // Uses integer division throughout: reputation 50 and a ware price of 30 give 20 + 5 +
        // 11*30/10 = 58.
        this.goldReward = 20 + Reputation.Get(this.GetNation()) / 10 + num * Ware.GetPrice(this.cargo, 0) / 10;
        // 5 to 9 plus a tenth of reputation, so 10 to 14 units at reputation 50.
        this.maxCargo = UnityEngine.Random.Range(5, 10) + Reputation.Get(this.GetNation()) / 10;
        return true;
    }

    public void Activate()
    {
        FleetManager.GetFleetByID(this.destinationFleetID);
        // The ware is queued for the warehouse window only when the player is docked at a fleet
        // that has a shop.
        if (ShopManager.GetShop(Player.GetDockFleetID()) != null)
        {
            WarehouseWindow.AddWareOnOpen(this.cargo);
        }
    }

    public string GetQuestLog()
    {
        Fleet fleetByID = FleetManager.GetFleetByID(this.destinationFleetID);
        // Assumes the destination fleet still exists, as do GetTitle and GetDescription.
        return Trl.GetFormat("tQLog_Cargo", Ware.GetWareName(this.cargo), fleetByID.GetMyName());
    }

    public bool IsFinished()
    {
        // Needs at least one unit aboard; the count is only capped at payout.
        return Player.IsInBase() && !(Player.GetDockFleetID() != this.destinationFleetID) && !WarehouseWindow.IsVisible() && QuestHelper.GetCargoCount(this.cargo) > 0;
    }

    public void Cancel()
    {
        CorporateStory.QuestCancel(this);
    }

    public void Close()
    {
        Reputation.Add(this.GetNation(), this.GetReputation());
        int cargoCount = QuestHelper.GetCargoCount(this.cargo);
        // Payment covers at most maxCargo units: with a reward of 58, a cap of 10 and 12 units
        // carried, 580 credits are paid.
        cargoCount = Mathf.Min(this.maxCargo, cargoCount);
        QuestHelper.ClearCargo(this.cargo, this.maxCargo);
        GoldManager.Add(this.GetReward() * cargoCount);
        CorporateStory.QuestEnd(this, Trl.GetFormat("tD_QEnd_Cargo", "<color=#FFD33B>" + (this.GetReward() * cargoCount).ToString() + Trl.credits_letter+"</color>", this.GetReputation().ToString() ?? "", Reputation.Get(this.GetNation()).ToString() ?? "", Nations.GetName(this.GetNation())), false);
    }

    public string GetTitle()
    {
        Fleet fleetByID = FleetManager.GetFleetByID(this.destinationFleetID);
        return Trl.GetFormat("tQTitle_Cargo", Ware.GetWareName(this.cargo), fleetByID.GetMyName());
    }

    public string GetDescription()
    {
        Fleet fleetByID = FleetManager.GetFleetByID(this.destinationFleetID);
        return Trl.GetFormat("tQ_Cargo", Ware.GetWareName(this.cargo), fleetByID.GetMyName(), "<color=#FFD33B>" + this.GetReward().ToString() + Trl.credits_letter+"</color>", "<color=white>" + this.maxCargo.ToString() + "</color>");
    }

    public bool IsFleetObjective(Fleet f)
    {
        return f.GetID() == this.destinationFleetID;
    }

    public bool CanJumpToFleet(Fleet f)
    {
        return true;
    }

    public eNation GetNation()
    {
        return this.nation;
    }

    public int GetReputation()
    {
        return 1;
    }

    private int goldReward;

    private string destinationFleetID;

    private eWare cargo;

    private readonly QuestFactory.QType qType = QuestFactory.QType.cargo;

    private eNation nation;

    private int maxCargo = 10;
}
