/*
 * Returns the store SKU for this ship by looking up its game object's name among the ship prefabs.
 */
using UnityEngine;

public class PremiumShip : MonoBehaviour
{
    public string GetSKU()
    {
        return IAPSku.FindShipSkuByPrefab(gameObject.name);
    }
}
