/*
 * Computes and charges the docking fee for the player's ships that are docked at a fleet with a
 * nation and are not ready to fly. GetPrice adds a fuel-based rate for each such ship and scales
 * it by the time, and Pay passes that amount to GoldManager. GetPricePer4Hours gives the rate for
 * one ship.
 */
using System.Collections.Generic;
using UnityEngine;

class DockingPayment
{
    public static void Pay(int time)
    {
        GoldManager.Pay(GetPrice(time));
    }

    /// <summary>
    /// Each qualifying ship adds burn10min + 1, and ships with no FuelTank on their prefab add
    /// nothing. The sum is the fee for 4 units of time. Up to 12 units are charged at the full rate
    /// and anything beyond that at a quarter rate. For example, a sum of 6 and time 20 give t1 = 12
    /// + 2 = 14, so the price is 6 * 14 / 4 = 21.
    /// </summary>
    public static int GetPrice(int time)
    {
        List<PlayerShip> planes = Player.planes;
        float price = 0;

        foreach (PlayerShip pp in planes)
        {
            if (!pp.IsReadyToFly() && pp.dockFleetID != "")
            {
                Fleet fleet = FleetManager.GetFleetByID(pp.dockFleetID);
                if (fleet != null && fleet.GetNation() != eNation._NONE)
                {
                    FuelTank fuelTank = pp.GetPrefab().GetComponent<FuelTank>();
                    if (fuelTank != null)
                        price += (fuelTank.burn10min + 1);
                }
            }
        }

        float t1 = Mathf.Min(time, 3*4);
        float t2 = (time - t1)/ 4;
        if (t2 > 0)
            t1 += t2;

        // The result is truncated to an int, so small fees for short times can round down to 0.
        price = price * t1/ 4;

        return (int)price;
    }

    public static int GetPricePer4Hours(PlayerShip pp)
    {
        // The same tests as GetPrice apply, but a ship without a FuelTank still returns 1 here.
        if(pp.IsReadyToFly() || pp.dockFleetID == "")
            return 0;

        Fleet fleet = FleetManager.GetFleetByID(pp.dockFleetID);
        if (fleet == null || fleet.GetNation() == eNation._NONE)
            return 0;

        FuelTank  fuelTank = pp.GetPrefab().GetComponent<FuelTank>();
        int price = (fuelTank != null ? fuelTank.burn10min : 0) + 1;

        return price;
    }
}
