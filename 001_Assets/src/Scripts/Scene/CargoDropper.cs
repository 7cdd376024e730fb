/*
 * When its hull is destroyed, drops one unit of each ware type present in the CargoHold. An empty
 * hold instead drops a random amount of random wares, scaled by SetSize.
 */
using UnityEngine;

class CargoDropper : MonoBehaviour
{
    private int size = 4;
    private void Awake()
    {
        Hull.Get(transform).SetDestroyCallback(DropCargoOnDestroyed);
    }

    public void SetSize(int s)
    {
        size = s;
    }

    public void DropCargoOnDestroyed()
    {
        CargoHold ch = GetComponent<CargoHold>();

        int wareDropped = 0;
        for (int i = 0; i < (int)eWare.num; i++)
        {
            if (ch.Get((eWare)i) < 1)
                continue;
            SpaceCargo.Drop((eWare)i);
            wareDropped++;
        }

        if (wareDropped > 0)
            return;

        // The integer upper bound is exclusive: size 8 gives 5 to 7 drops, and size 4 gives 3.
        int amount = Random.Range((1 + size/2), size);
        for (int i = 0; i < amount; i++)
        {
            // Ware values 0 through 8.
            SpaceCargo.Drop((eWare)Random.Range(0, 9));
            wareDropped++;
        }
    }
}
