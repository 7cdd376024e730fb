/*
 * Shows the sale price, name and fleet position of the ship selected in the base, and sells it
 * after confirmation. Update refreshes the display only when the selected ship changes. Click
 * refuses to sell the last ship in the base. Otherwise its coroutine asks for confirmation, asking
 * an extra question for the last transporter, and then credits the price. The ship then goes into
 * the dock's ship shop and is removed from the player.
 */
using UnityEngine;
using System.Collections;

public class SellCurrentShip : MonoBehaviour {

int price;
public PlayerShipsInBase playerPlanes;

public TextMesh shipName;
public TextMesh shipType;
public TextMesh shipNum;
public TextMesh priceText;

public GameObject ourWindow;
public GameObject windowAfterSell;

PlayerShip ship;

void Update () {
	
	if(ship != PlayerShipsInBase.playerPlane)
	{		
		var fleet = FleetManager.GetFleetFromAllSystems(Player.GetDockFleetID());
		// Reputation is 1 when the dock fleet is not found.
		var reputation = 1;
		if(fleet != null)
		reputation = Reputation.Get(fleet.GetNation());
		
		// Integer maths gives 25% of the shop price plus a quarter point per reputation point:
		// price 1000 with reputation 40 gives 1000 * 35 / 100 = 350.
		price = PlayerShipsInBase.currentShip.GetComponent<ShipShopParams>().price * (25 + reputation/4) / 100;

		ship = PlayerShipsInBase.playerPlane;

		priceText.text = price.ToString() + Trl.credits_letter;
		
		shipNum.text = (playerPlanes.GetCurrentShipIndexInFleet()+1).ToString()
		+ "/" + Player.GetShipsInCurrentBaseCount().ToString();
		
		playerPlanes.PrintName(shipName, shipType);
	}
}

void Click()
{
	if(Player.GetShipsInCurrentBaseCount() < 2)
	{
		Dialogue.Show("tD_SellLastShip");		
		return;
	}

	StartCoroutine(SellShipCoroutine());
}

IEnumerator SellShipCoroutine()
{
	if(ship == null)
	{
		yield break;
	}

	if(ShipsManager.IsPlayerTransporter(ship.shipID))
	if(Player.HasOnlyOneTransporter())
	{
		Dialogue.ShowYesNo(Trl.Get("tD_SellLastTransporter"));
		
		while(Dialogue.IsVisible())
		yield return null;
		
		if(!Dialogue.result)
		yield break;
	}

	Dialogue.ShowYesNo(Trl.GetFormat(PlayerCargoHelper.GetWaresCountInShip(ship)>0 ? 
		"tD_SellShipWithWaresQuestion" : "tD_SellShipQuestion", 
		"<color=white>" + ship.GetPlaneName() + "</color>", 
		"<color=#FFD33B>" + price.ToString() + "</color>"));
	
	while(Dialogue.IsVisible())
	yield return null;
	
	if(!Dialogue.result)
	yield break;

	GoldManager.Add(price);
	
	var shop = ShopManager.GetShipShop(Player.GetDockFleetID());

	if(shop==null)
	{
		shop = ShopManager.AddShipShop(Player.GetDockFleetID());
	}
	
	// The sold ship becomes buyable in this dock's shop under its player ship ID.
	shop.AddShip( (ePlayerShip) ShipsManager.GetShipID(ship.GetPrefabID()) );
	Player.RemoveShip(ship);
	
	PlayerShipsInBase.RefreshPlayerPlane(true);
	ship = null;

	ourWindow.SetActive(false);
	windowAfterSell.SetActive(true);

	Dialogue.Show("tD_ShipSold");
}
}
