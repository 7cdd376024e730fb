/*
 * Drives a refuel-all button for the ships at the current base. OnEnable totals missing fuel and
 * shows the price or a disabled button. RefuelNow confirms and charges that stored cost, and
 * RefuelAllShips zeroes every ship's missing fuel. RefuelAllForFree reuses the panel's flow
 * without dialogue or payment while the panel is active.
 */
using UnityEngine;
using System.Collections;

public class RefuelAll : MonoBehaviour
{
	public TextMesh price;
	public GameObject disabledButton;
	
	int cost;
	
	private static RefuelAll instance;
	
	void Awake ()
	{
		instance = this;
	}
	
	void Destroy ()
	{
		if (instance == this)
			instance = null;
	}
	
	void OnEnable ()
	{
		int fuel = GetMissingFuelInAllships ();
		cost = GetFuelCost (fuel);
		price.text = cost.ToString () + Trl.credits_letter;
		price.transform.parent.gameObject.SetActive (cost > 0);
		disabledButton.SetActive (cost < 1);
	}
	
	public static int GetMissingFuelInAllships ()
	{
		PlayerShip[] ships = Player.GetShipsInCurrentBase ();
		int fuel = 0;
		
		foreach (PlayerShip ship in ships)
			fuel += ship.missingFuel;
		
		return fuel;
	}
	
	/// <summary>
	/// Integer division: 84 fuel costs 2 + 7 = 9 when docked on the player fleet, else 5 + 12 = 17;
	/// no missing fuel costs 0.
	/// </summary>
	public static int GetFuelCost (int fuel)
	{
		if (fuel <= 0)
			return 0;
		
		if (Player.IsDockedOnPlayerFleet ())
			return 2 + fuel / 12;
		else
			return 5 + fuel / 7;
	}
	
	public void RefuelNow ()
	{
		StartCoroutine (RefuelCO ());
	}
	
	IEnumerator RefuelCO (bool forFree = false)
	{
		if (!forFree) {
			Dialogue.ShowYesNo ("tD_RefuelAllQuestion");
			
			while (Dialogue.IsVisible ())
				yield return null;
			
			if (!Dialogue.result)
				yield break;
			
			// Charges the cost computed in OnEnable, not a fresh total.
			GoldManager.TryToPay (cost);
			
			if (GoldManager.PaymentFailed ())
				yield break;
		}
		
		RefuelAllShips ();
		price.transform.parent.gameObject.SetActive (false);
		disabledButton.SetActive (true);
		gameObject.SendMessage ("UpdateShipsList");
	}
	
	public static void RefuelAllForFree ()
	{
		if (instance != null && instance.gameObject.activeSelf)
			instance.StartCoroutine (instance.RefuelCO (true));
		else
			RefuelAllShips ();
	}
	
	static void RefuelAllShips ()
	{
		PlayerShip[] ships = Player.GetShipsInCurrentBase ();
		bool refueled = false;
		
		foreach (PlayerShip ship in ships) {
			if (ship.missingFuel > 0)
				refueled = true;
			ship.missingFuel = 0;
		}
		
		PlayerShipsInBase.RefreshPlayerPlane (false);
		
		// The notice appears only if some ship actually lacked fuel.
		if (refueled)
			Dialogue.Show ("tD_G_Ship_Refueled");
	}
}
