/*
 * Holds the fleet chosen as the jump target and performs the jump. Pirates may change the time and
 * replace the destination. Game time, docking fees, planets and fleets then advance by that time,
 * the player moves to the fleet, the game is saved and the mission scene loads.
 */
using UnityEngine;

class JumpManager
{
    static Fleet fleet;

    static public void SetFleet(Fleet f)
    {
        fleet = f;

    }

    static public Fleet GetFleet()
    {
        return fleet;
    }

    static public void Jump(string ssID, int time)
    {
        FleetManager.UpdateFleetsAfterBattle();
        Pirates.ClearPirates();
        PlayerSquadron.SaveAmmoAndHP();

        // Battle results, pirates and ammo/HP are handled even when no target is set.
        if (fleet == null)
            return;

        time = Pirates.TryToIntercept(fleet, time);

        if(Pirates.WasIntercepted())
        {
            fleet = Pirates.GetPirateFleet();
        }
        
        Player.PassTime(time);
        DockingPayment.Pay(time);
        SpaceMap.OrbitPlanets();
        FleetManager.MoveFleets(time);

        Mission.startFromHangar = false;

        Player.JumpTo(fleet);
        if (DevLog.active)
            DevLog.Log("Game: JumpTo " + fleet.GetID() + "->Save");
        Player.Save();
        MUI_click_LoadScene_Fade.LoadScane("mission", 1.0f, !Pirates.WasIntercepted());

    }
}
