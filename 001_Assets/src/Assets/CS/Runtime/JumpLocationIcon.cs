/*
 * Remembers a space location and, when clicked, opens the fleet window on a temporary fleet built
 * for that location.
 */
using UnityEngine;

public class JumpLocationIcon : MonoBehaviour
{
    public GameObject fleetWindow;
    private SpaceLocation spaceLocation;

    public void Setup(SpaceLocation l)
    {
        spaceLocation = l;
    }

    public void Click()
    {
        // Setup must have run first, or spaceLocation is null here.
        Fleet fleet = FleetManager.GetTmpFleet(spaceLocation);
        fleetWindow.SetActive(true);
        fleetWindow.SendMessage("Setup", fleet);
    }
}
