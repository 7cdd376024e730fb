/*
 * Keeps active items stacked in the slots recorded at Start. Whenever any item's active state
 * changes, the active items move, in array order, to the first recorded positions. For example,
 * with three items and the second inactive, the third takes the second slot's position.
 */
using UnityEngine;

public class VerticalItemsAlign : MonoBehaviour
{
    public GameObject[] items;
    protected Vector3[] posOrg;
    protected bool[] lastActive;

    // Use this for initialization
    void Start () {
        
        posOrg = new Vector3[items.Length];
        lastActive = new bool[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            posOrg[i] = items[i].transform.localPosition;
            // Starting from false makes the first Update lay out every item that is already
            // active.
            lastActive[i] = false;
        }
    }

    void Update () {
        bool change = false;
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].activeSelf != lastActive[i])
            {
                lastActive[i] = items[i].activeSelf;
                change = true;
            }
        }
        if (change)
        {
            int aFirst = 0;
            for (int i = 0; i < items.Length; i++)
                {
                        if (items[i] != null && items[i].activeSelf)
                        {
                                items[i].transform.localPosition = posOrg[aFirst];
                                aFirst++;
                        }
                }
        }
    }
}
