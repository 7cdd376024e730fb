/*
 * On enable, shows the active button only if the dock's ship shop exists and has ships, and
 * otherwise the disabled one; if a reference is missing, it does nothing.
 */
using UnityEngine;

public class ShipShopButton : MonoBehaviour
{
public GameObject button;
public GameObject buttonDisabled;

void OnEnable()
{
	if(button == null || buttonDisabled == null)
	return;
	
	var val = true;
	
	var shop = ShopManager.GetShipShop(Player.GetDockFleetID());
	
	if( shop == null || shop.GetShips() == null || shop.GetShips().Length<1 )
	val = false;

	button.SetActive(val);
	buttonDisabled.SetActive(!val);
}
}
