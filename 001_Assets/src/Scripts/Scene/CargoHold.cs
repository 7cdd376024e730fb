/*
 * Keeps a ship's cargo in a Shop created on first Add; a null shop means empty. Outside base,
 * Start adds a CargoDropper sized to maxCapacity and, for friendly hulls, a Scavenger. The save
 * string is only the capacity when the hold is empty.
 */
using UnityEngine;

public class CargoHold : MonoBehaviour {

    public int maxCapacity = 8;
    private Shop shop;
	// Use this for initialization
	void Start () {

        if (Player.IsInBase())
            return;

        gameObject.AddComponent<CargoDropper>().SetSize(maxCapacity);

        if (Hull.Get(transform).party == eParty.friend)
            gameObject.AddComponent<Scavenger>();
	}

    public int GetFreeSpace()
    {
        if (shop == null)
            return maxCapacity;

        int free = 0;
        // Counts units of ware values 14 down to 0.
        int i = 15;
        while (i-- > 0)
            free += shop.GetNum((eWare)i);

        return maxCapacity - free;
    }

    public int Get(eWare w)
    {
        if (shop == null)
            return 0;

        return shop.GetNum(w);
    }

    public void Add(eWare w, int amount)
    {
        if (shop == null)
            shop = new Shop("", false);

        shop.Add(w, amount);
    }

    public string GetSaveString()
    {
        if (shop == null)
            return "" + maxCapacity;

        // Capacity is stored in the shop's shared field so that it is saved with the wares.
        shop.fleetIDorMaxCapacity = "" + maxCapacity;
        return shop.GetSaveString();
    }

    public void LoadFromString(string s)
    {
        // Strings shorter than 2 characters, such as a bare one-digit capacity, load as an empty
        // hold.
        if (s.Length < 2)
        {
            shop = null;
            return;
        }

        shop = new Shop(s, true);
    }
}
