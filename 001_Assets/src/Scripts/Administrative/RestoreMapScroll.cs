/*
 * Scrolls a map layer so the player's location sits at its origin, on start and on each enable.
 * Solar-system layers use the player's space position; galaxy layers use the current star system's
 * position and may zoom to it. Background layers move half as far.
 */
using UnityEngine;

public class RestoreMapScroll : MonoBehaviour
{
    public enum eMapScroll
    {
        solarSystem,
        solarSystemBackground,
        galaxyMap,
        galaxyMapBackground,
    }

    public eMapScroll type;
    public ZoomGalaxy galaxyZoom;

    void OnEnable()
    {
        Scroll();
    }

    void Start()
    {
        Scroll();
    }

    void Scroll()
    {
        Vector3 pos = Vector3.zero;

        // Depends on enum order: both solar-system values are declared before galaxyMap.
        if (type < eMapScroll.galaxyMap)
        {
            pos = SpaceMap.Space2Map(Player.spacePosition);
        }
        else
        {
            StarSystem ss = SpaceMap.GetStarSystem(Player.currentStarSystemID);
            // Doubled and moved from the XZ plane to XY, for example (3, 0, 5) becomes (6, 10, 0).
            pos = ss.GetPosition() * 2;
            pos.y = pos.z;
            pos.z = 0;

            if (galaxyZoom != null)
                galaxyZoom.ZoomTo(ss);
        }

        if (type == eMapScroll.galaxyMapBackground || type == eMapScroll.solarSystemBackground)
            pos *= 0.5f;

        transform.localPosition = -pos;
    }

}
