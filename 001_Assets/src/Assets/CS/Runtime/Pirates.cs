/*
 * Keeps the static state for pirate interceptions during travel. TryToIntercept may spawn a hidden
 * enemy fleet between the player and the destination and halve the travel time. The intercepted
 * flag is shared with WasIntercepted, and DontIntercept sets it so the next attempt is skipped.
 * ClearPirates deletes the spawned fleet by its fixed ID.
 */
using UnityEngine;

class Pirates
{
    static readonly string pirateFleetID = "fIDPirateInterceptors";

    static Fleet pirateFleet;
    static bool intercepted = false;

    public static int GetInterceptChance(float slider)
    {
        if (FleetManager.GetFleetsCountInCurrentSystem() < 5)
            return 0;

        // The chance is 80 * (1 - slider)^2. A slider of 0 gives 80, 0.5 gives 20 and 1 gives 0.
        // This is capped at 60 to 84 depending on the game time, lowered by stealth, and raised to
        // at least 1.
        int result = (int)(80f*(1f-slider)*(1f-slider));
        result = Mathf.Min(result, 60 + Player.GetTime() % 25);
        result -= Skills.GetValue(eSkill.stealth);
        return Mathf.Max(1, result);
    }

    public static void DontIntercept()
    {
        intercepted = true;
    }

    public static Fleet GetPirateFleet()
    {
        return pirateFleet;
    }

    public static void ClearPirates()
    {
        Fleet f = FleetManager.GetFleetByID(pirateFleetID);
        if (f == null)
            return;

        f.Delete();
        FleetManager.Check();
    }

    public static bool WasIntercepted()
    {
        return intercepted;
    }

    public static int TryToIntercept(Fleet fleet, int time)
    {
        // A set flag is consumed here, so the call right after an interception, or after
        // DontIntercept, never intercepts.
        if (intercepted)
        {
            intercepted = false;
            return time;
        }

        if (time < 15 || Quest.IsQuestActive())
            return time;

        // An attempt goes ahead when the chance is at least a roll from 0 to 99. A chance of 40
        // goes ahead 41 times in 100.
        if (GetInterceptChance(MUI_data.GetFloat(eSlider.distToJump)) < Random.Range(0, 100))
            return time;

        if(Relations.HasEnemy(eNation.player) == false)
            return time;

        if(Player.IsCargoShipInFlyingShips() == false)
            return time;

        // The spawn point is three quarters of the way from the player's position to the fleet's
        // position.
        Vector3 pos = (Player.spacePosition + fleet.GetPosition() * 3) / 4;
        intercepted = true;
        pirateFleet = new Fleet(pirateFleetID, pos, eFleetState.hidden);
        pirateFleet.SetNation( Relations.GetRandomEnemyOf(eNation.player));

        QuestHelper.FillRandomFighters(pirateFleet);

        // Random.Range excludes its upper bound, so below level 3 this adds exactly 3 ships, and
        // at level 9 it adds 3 to 5.
        pirateFleet.AddShips((eShip)(730+ShipsManager.GetBaseClass()), Random.Range(3, Mathf.Min(3+Skills.GetLevel()/3, 10)), -1);
        if(Skills.GetLevel() > 7 && Random.Range(0, 3) == 0) QuestHelper.FillRandomFighters(pirateFleet);
        if(Skills.GetLevel() > 5 && Random.Range(0, 3) == 0) pirateFleet.AddShips(eShip.corvette, Random.Range(1, 3), -1);
        if(Skills.GetLevel() > 10 && Random.Range(0, 3) == 0) pirateFleet.AddShips(eShip.corvette, 1, -1);
        if(Skills.GetLevel() > 15 && Random.Range(0, 4) == 0) pirateFleet.AddShips(eShip.frigate, 1, -1);

        // The default star system is switched to the current one while the fleet is added, then
        // restored.
        string sysID = SpaceMap.GetDefaultStarSystem().id;
        SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);
        FleetManager.Add(pirateFleet);
        SpaceMap.SetDefaultStarSystem(sysID);

        // An interception halves the remaining time. For example, 40 becomes 20.
        return time/2;
    }
}
