/*
 * Destroys this object at start only when docked at a fleet owned by the player.
 */
using UnityEngine;

public class DeleteOnPlayerStation : MonoBehaviour
{
    void Start()
    {
        Fleet fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
        if (fleet == null)
            return;

        if (!fleet.IsPlayerFleet())
            return;

        Destroy(gameObject);
    }
}
