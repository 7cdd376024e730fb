/*
 * Lets the player buy the docked station. Start removes the button and its frame unless the dock's
 * fleet is listed for sale; otherwise it removes the hide frame. A click starts a coroutine that
 * asks for confirmation and charges the price. It then gives the fleet to the player, removes it
 * from the sale list, saves and loads the base scene. The busy flag blocks repeat clicks while the
 * dialogue or payment is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BuyStationButton : MonoBehaviour {
	public GameObject frame;
	public GameObject hideFrame;
	bool busy;

	void Start() {
		if(!StationsForSell.Contains(Player.GetDockFleetID())) {
			Destroy(gameObject);
			Destroy(frame);
			return;
		}
		Destroy(hideFrame);
	}

	void Click() {
		if(busy) return;
		StartCoroutine(SellCoroutine());
	}

	IEnumerator SellCoroutine() {
		string fleetID = Player.GetDockFleetID();
		Fleet f = FleetManager.GetFleetFromAllSystems(fleetID);
		if(f == null) yield break;
		busy = true;
		int price = StationsForSell.GetPrice(fleetID);

		Dialogue.ShowYesNo(Trl.GetFormat("tD_StationForSell", "<color=#FFD33B>" + price + "</color>"), "", "", null);
		while(Dialogue.IsVisible()) yield return null;

		if(!Dialogue.result) {
			busy = false;
			yield break;
		}

		GoldManager.TryToPay(price);
		
		if(GoldManager.PaymentFailed()) {
			busy = false;
			yield break;
		}
		busy = false;

		f.SetNation(eNation.player);
		StationsForSell.Remove(fleetID);

		DevLog.Log("Game: BuyStation->Save");
		Player.Save();
		Dialogue.Show("tD_StationForSell_Finished", null);
		while(Dialogue.IsVisible()) yield return null;

		SceneManager.LoadScene("base");
	}

}
