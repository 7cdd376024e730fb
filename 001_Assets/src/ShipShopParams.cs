/*
 * Per-prefab shop data: a shadow texture and a base price, which defaults to 1000.
 */
using UnityEngine;

public class ShipShopParams : MonoBehaviour
{
    public Texture2D shadow;
    public int price = 1000;
}
