/*
 * Lays out up to 19 ground stations on a hexagonal pattern, in the order they wake. Each Awake
 * registers the station in a static list, and its index there decides its slot, its random
 * 60-degree rotation and where its connector goes. Stations are then dropped onto the ground by a
 * downward raycast. Reset must clear the list before a new set of stations wakes, or their indices
 * keep counting up from the old count.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroundStation : MonoBehaviour
{
    /// <summary>
    /// This is the radius of the inner ring. The outer ring uses twice this value.
    /// </summary>
    static readonly float spread = 250;

    private static List<GroundStation> list;
    public Transform connector;
    private int posID;
    /// <summary>
    /// This is static, so when there is no terrain only one asteroid base is created across all
    /// stations.
    /// </summary>
    private static GameObject asteroid;

    public static void Reset()
    {
        if (list == null)
            return;

        list.Clear();
    }

    void Awake()
    {
        if(Location.HasTerrain() == false && asteroid == null)
            asteroid = (GameObject)Instantiate(Resources.Load("Asteroid_Base"), Vector3.zero, Quaternion.identity);

        // The list only grows while stations wake, and it is emptied only by Reset.
        if (list == null) list = new List<GroundStation>(19);

        posID = list.Count;
        list.Add(this);
        if (connector)
            connector.gameObject.SetActive(false);

        transform.rotation = Quaternion.identity;
        // The station gets a random rotation that is a multiple of 60 degrees, from 0 to 300.
        transform.Rotate(0, Random.Range(0, 6)*60, 0);

        // Index 0 is the center. Indices 1 to 6 sit on the inner ring at angles of 60 to 360
        // degrees. Indices 7 to 12 sit on the outer ring at the same angles. Indices 13 to 18 fill
        // the gaps between neighboring outer stations. Stations from index 19 on keep their own
        // position and show no connector.
        if (posID == 0)
        {
            transform.position = Vector3.zero;
        }
        else if (posID < 7)
        {
            float a = (posID * 60)*Mathf.Deg2Rad;
            transform.position = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * spread;

            if (connector)
            {
                // The connector sits halfway between this station and the center station.
                connector.position = transform.position/2;
                connector.gameObject.SetActive(true);
            }
        }
        else if (posID < 13)
        {
            float a = (posID * 60)*Mathf.Deg2Rad;
            transform.position = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * (2 * spread);

            if (connector)
            {
                // A point at 0.75 of the outer position is the midpoint between this station and
                // the inner station at the same angle, which lies at spread.
                connector.position = transform.position * 0.75f;
                connector.gameObject.SetActive(true);
            }
        }
        else if (posID < 19)
        {
            // This is the midpoint of the outer station at index posID - 6 and the next outer
            // station, wrapping around. Index 13 falls between 7 and 8, and index 18 falls between
            // 12 and 7. Those stations must already be placed, which the order of the list
            // guarantees.
            transform.position = (list[posID - 6].transform.position + list[7 + (posID - 12) % 6].transform.position) / 2;

            if (connector)
            {
                connector.position = (list[posID - 6].transform.position + transform.position) / 2;
                connector.rotation = list[posID - 6].transform.rotation;
                connector.Rotate(0, 60, 0);
                connector.gameObject.SetActive(true);
            }
        }

        // Connectors are oriented to face this station.
        if(connector && connector.gameObject.activeSelf)
            connector.LookAt(transform);

        Stick();
    }

    public static bool Exist()
    {
        if (list == null)
            return false;

        return list.Count > 0;
    }

    /// <summary>
    /// The station is first moved to y = -100, then a ray on the ground layer is cast down from y =
    /// 990 for 1000 units. If the ray hits, the station takes the height of the hit point. If it
    /// misses, the station stays at -100.
    /// </summary>
    public void Stick()
    {
        Vector3 pos = transform.position;
        Vector3 p = transform.position;
        p.y = -100;
        transform.position = p;

        pos.y = 990;
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(pos, -Vector3.up, out hit, 1000, Masks.groundLayerMask))
        {
            p = transform.position;
            p.y = hit.point.y;
            transform.position = p;
        }
    }
}
