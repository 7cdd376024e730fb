/*
 * Keeps one of two object groups depending on where the player is docked: at a station_A,
 * station_B or station_G fleet, or an outpost when outpostIsStation is set, the notOnStation group
 * is destroyed. Otherwise, including when no docked fleet is found, the onStation group is
 * destroyed.
 */
using UnityEngine;

public class DeleteNotOnStation : MonoBehaviour
{
    public bool outpostIsStation;
    public GameObject[] onStation;      // deleted when not on station
    public GameObject[] notOnStation;   // deleted when on station

    void Start()
    {
        Fleet fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());

        if (fleet == null)
        {
            DestroyList(onStation);
            return;
        }

        eFleetType t = fleet.GetFleetType();

        if (t == eFleetType.station_A || t == eFleetType.station_B || t == eFleetType.station_G || (outpostIsStation && t == eFleetType.outpost))
        {
            DestroyList(notOnStation);
            return;
        }
        DestroyList(onStation);
    }

    private void DestroyList(GameObject[] list)
    {
        foreach (GameObject g in list)
        {
            // Unity's bool check also skips entries that are already destroyed.
            if (g)
                Destroy(g);
        }
    }
}
