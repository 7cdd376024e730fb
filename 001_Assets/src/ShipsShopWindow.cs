/*
 * Drives the ship shop screen for the fleet the player is docked at. OnEnable fetches that shop's
 * ship list and LoadShip shows the ship at index, with its normal or premium price; the next and
 * previous methods cycle through the list. Buy and BuyPremium start coroutines that wait for
 * dialogs, confirm the purchase, and then either pay in credits or go through IAPManager. After a
 * credit purchase, the window closes and backToWindow is shown again.
 */
using UnityEngine;
using System.Collections;

public class ShipsShopWindow : MonoBehaviour
{
	public TextMesh textCurrent;
	public TextMesh textPrice;
	public TextMesh textPricePremium;
	public TextMesh textShipName;
	public TextMesh textShipDetails;
	public PlayerShipsInBase playerPlanes;
	public GameObject backToWindow;
	
	private int index = 0;
	private int price = 0;
	
	private ShipShop shop;
	private ePlayerShip[] ships;
	
	private void OnEnable()
	{
		// With no shop or an empty ship list, the window hands control back to backToWindow and
		// deactivates itself.
		shop = ShopManager.GetShipShop(Player.GetDockFleetID());
		if (shop == null) {
			backToWindow.SetActive(true);
			gameObject.SetActive(false);
			return;
		}
		ships = shop.GetShips();
		if (ships.Length < 1) {
			backToWindow.SetActive(true);
			gameObject.SetActive(false);
			return;
		}
		
		// index survives across enables; it is reset only when it falls outside the current list,
		// for example after a purchase shrinks the list.
		if (index < 0 || index >= ships.Length) {
			index = 0;
		}
		
		LoadShip();
	}
	
	public void LoadShip()
	{
		playerPlanes.LoadShopShip(ships[index]);
		
		// Shown as position over total, e.g. "2/5".
		textCurrent.text = (index + 1).ToString() + "/" + shop.GetShipsNum().ToString();
		
		playerPlanes.PrintName(textShipName, textShipDetails);
		
		GameObject go = ShipsManager.GetPrefab((eShip)ships[index]);
		if (go == null) {
			return;
		}
		
		// Price
		if (!go.GetComponent<ShipShopParams>()) {
			// Prefabs without ShipShopParams use a base price of 500.
			price = 500;
		} else {
			price = go.GetComponent<ShipShopParams>().price;
		}
		// Integer math truncates. Example: 1000 at 85% gives 850, which Skills.ModifyShipPrice
		// then adjusts.
		price = price * shop.GetShipPricePercent() / 100;
		price = Skills.ModifyShipPrice(price);
		textPrice.text = price.ToString() + Trl.credits_letter;
		
		
		// Premium Price
		premiumSku = "";

		PremiumShip ps = go.GetComponent<PremiumShip>();
		// A premium SKU is used only when IAP is enabled and in-app items are not sold for gold. A
		// non-consumable that was already purchased clears the SKU, so the normal price shows
		// instead.
		if(ps != null && Platform.useIAP && !Platform.inappsForGold) {
			premiumSku = ps.GetSKU();
			if(IAPSku.IsNonConsumablePurchased(premiumSku)) {
				premiumSku = "";
			} else {
				// get price
				if(IAPManager.Instance() != null) {
					textPricePremium.text = IAPManager.Instance().GetRealPriceInfo(premiumSku);
				} else {
					textPricePremium.text = "0.99";
				} 
			}
		}

		// Switch Price Mesh on/off
		if(premiumSku.Length > 0) {
			textPrice.transform.parent.gameObject.SetActive(false);
			textPricePremium.transform.parent.gameObject.SetActive(true);
		} else {
			textPrice.transform.parent.gameObject.SetActive(true);
			textPricePremium.transform.parent.gameObject.SetActive(false);
		}
	}
	
	public void ShowNextShip()
	{
		// Wraps forward from the last ship to the first; ShowPrevShip wraps the other way.
		index = (index + 1) % ships.Length;
		LoadShip();
	}
	
	public void ShowPrevShip()
	{
		if (index > 0) {
			index --;
		} else {
			index = ships.Length - 1;
		}
		LoadShip();
	}
	
	//---------------- BUY SHIP ---------
	private string premiumSku = "";
	void Buy(){
		StartCoroutine(BuyProcess());
	}
	
	IEnumerator BuyProcess()
	{
		// Waits for any open dialog to close before asking the question, then waits again for the
		// answer.
		while (Dialogue.IsVisible()) {
			yield return null;
		}
		
		Dialogue.ShowYesNo(Trl.GetFormat("tD_BuyShipQuestion", 
		                     "<color=white>" + PlayerShipsInBase.planeBody.GetPlaneName() + "</color>",
		                     "<color=#FFD33B>"+ price.ToString()+"</color>") 
		                   , "", "");
		while (Dialogue.IsVisible()) {
			yield return null;
		}
		
		if (Dialogue.result == false) {
			yield break;
		}
		
		// Ends silently if the payment fails, leaving the ship in the shop.
		GoldManager.TryToPay(price);
		if (GoldManager.PaymentFailed()) {
			yield break;
		}
		
		// The ship is added to the player before it is removed from the shop. The next OnEnable
		// resets index if it now points past the list.
		PlayerShip p = Player.AddShip((eShip)ships[index]);
		if (p!=null && PlayerShipsInBase.instance != null) {
			PlayerShipsInBase.LoadPlane(p);
		}
		shop.RemoveShip(ships[index]);
		
		gameObject.SetActive(false);
		backToWindow.SetActive(true);
		
		// A purchase grants three non-battle experience awards.
		Skills.AddExperienceNotFromBattle();
		Skills.AddExperienceNotFromBattle();
		Skills.AddExperienceNotFromBattle();
		
		Dialogue.Show(Trl.GetFormat("tD_BuyShipEnd", "<color=white>" + PlayerShipsInBase.planeBody.GetPlaneName() + "</color>"));
	}
	
	//---------------- BUY PREMIUM SHIP ---------
	
	void BuyPremium(){
		StartCoroutine(BuyPremiumProcess());
	}
	
	IEnumerator BuyPremiumProcess()
	{
		// post pause
		while (Dialogue.IsVisible()) {
			yield return null;
		}
		
		if(IAPManager.Instance() == null) {
			Debug.LogError("trzeba wystartowac ze sceny start");
			yield break;
		}

		Dialogue.ShowYesNo(Trl.GetFormat("tD_BuyPremiumShipQuestion", 
		                     "<color=white>" + PlayerShipsInBase.planeBody.GetPlaneName() + "</color>",
		                     "<color=#FFD33B>"+ IAPManager.Instance().GetRealPriceInfo(premiumSku) + "   </color>")
		                   , "", "");
		while (Dialogue.IsVisible()) {
			yield return null;
		}
		
		if (Dialogue.result == false) {
			yield break;
		}
		
		// The purchase finishes asynchronously; CallbackAfterPurchasePremiumSku runs when
		// IAPManager reports the bought SKU.
		IAPManager.Instance().BuySku(premiumSku, CallbackAfterPurchasePremiumSku);
	}
	
	// shows additional window in IAPManager saying that things were bought and giving to inventory
	// so we need to wait for this window do disappear
	private void CallbackAfterPurchasePremiumSku(string sku) {
		// recall LoadShip since storage has been changed and some ships in this window are probably
		// not in "buy premium" state anymore
		LoadShip();
		// need to wait for IAP info window yield pause 
		StartCoroutine(DialogueAfterIAPYielded());
	}
	
	private IEnumerator DialogueAfterIAPYielded() {
		yield return null; // must yield cause IAPManager.Instance().IsShowingInfoWindow() could be on start false
		while(IAPManager.Instance() != null && IAPManager.Instance().IsShowingInfoWindow()) {
			yield return null;
		}
		Dialogue.Show(Trl.GetFormat("tD_BuyShipEnd", "<color=white>" + PlayerShipsInBase.planeBody.GetPlaneName() + "</color>"));
	}
	
	
}
