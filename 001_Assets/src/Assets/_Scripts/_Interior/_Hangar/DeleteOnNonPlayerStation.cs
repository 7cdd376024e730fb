/*
 * Removes this object at start when the docked fleet belongs to someone else. With
 * deleteOnNoBuildableStation set, it is also removed when the fleet is not station_A, station_B or
 * station_G. With no docked fleet it stays.
 */
using UnityEngine;

public class DeleteOnNonPlayerStation : MonoBehaviour
{
    public bool deleteOnNoBuildableStation;

    void Start()
    {
        Fleet fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
        if (fleet == null)
            return;

        if (!fleet.IsPlayerFleet())
        {
            Destroy(gameObject);
        }

        if (deleteOnNoBuildableStation)
        {
            eFleetType t = fleet.GetFleetType();
            if (t != eFleetType.station_A && t != eFleetType.station_B && t != eFleetType.station_G)
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Applies the same tests without destroying anything: it returns true only for a player-owned
    /// fleet of type station_A, station_B or station_G.
    /// </summary>
    public static bool IsCurrentPlayerStationWithBuildableModules()
    {
        Fleet fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
        if (fleet == null)
            return false;

        if (!fleet.IsPlayerFleet())
        {
            return false;
        }
        
        eFleetType t = fleet.GetFleetType();
        if (t != eFleetType.station_A && t != eFleetType.station_B && t != eFleetType.station_G)
        {
            return false;
        }

        return true;
    }

}
