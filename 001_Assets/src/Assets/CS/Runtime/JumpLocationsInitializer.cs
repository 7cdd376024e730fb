/*
 * Each time it is enabled, rebuilds the map icons for the current star system's free jump
 * locations. Icons are cloned from a template into a new container that replaces the previous one.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpLocationsInitializer : MonoBehaviour
{
    public GameObject iconGO;

    private GameObject parent;

    void OnEnable()
    {
        StarSystem system = SpaceMap.GetCurrentStarSystem();
        List<SpaceLocation> list = system.loc;
        List<Fleet> fleetList = system.fleets;

        // The template stays hidden. The container is recreated under the template's parent each
        // time, so no stale icons remain.
        iconGO.SetActive(false);
        if (parent != null) Destroy(parent);
        parent = new GameObject();
        parent.name = "JumpLocations";
        parent.transform.parent = iconGO.transform.parent;
        parent.transform.localPosition = Vector3.zero;
        parent.transform.localScale = new Vector3(1, 1, 1);

        // With no locations, the empty container is kept and no icons are made.
        if (list == null)
            return;

        // The template is active while cloning so the clones start active. It is hidden again at
        // the end.
        iconGO.SetActive(true);

        foreach (SpaceLocation l in list)
        {
            // Only locations whose icon is none, asteroids or wormhole qualify, and wormholes only
            // when the map allows showing them.
            if (l.icon == eSpaceLocationIcon.none || l.icon == eSpaceLocationIcon.asteroids || l.icon == eSpaceLocationIcon.wormhole)
            {
                if (l.icon == eSpaceLocationIcon.wormhole && SpaceMap.CanShowWormholes() == false)
                    continue;

                if (l.location == eLocation.asteroidsField || l.location == eLocation.orbit || l.location == eLocation.space)
                {
                    // Here found stays true when no fleet in the system occupies the location, and
                    // only then is an icon made.
                    bool found = true;
                    foreach (Fleet f in fleetList)
                        if (f.GetSpaceLocationID(true) == l.id)
                        {
                            found = false;
                            break;
                        }

                    if (found)
                    {
                        GameObject clone = Instantiate(iconGO);
                        clone.transform.parent = parent.transform;
                        clone.transform.localPosition = l.GetMapPosition();
                        clone.GetComponent<JumpLocationIcon>().Setup(l);
                    }
                }
            }
        }

        iconGO.SetActive(false);
    }
}
