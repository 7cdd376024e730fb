/*
 * Works like the refuel panel, but for ammunition. OnEnable sums each base ship's full reload
 * price and shows it or a disabled button. ReloadAll confirms and charges that stored cost, and
 * ReloadAllShips reloads every ship. ReloadAllForFree skips dialogue and payment, running through
 * the panel while it is active so its button state updates.
 */
using UnityEngine;
using System.Collections;

public class ReloadAmmo : MonoBehaviour
{
	public TextMesh price;
	public GameObject disabledButton;
	
	int cost = 0;
	
	private static ReloadAmmo instance;
	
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
		cost = MissingAllAmmoCost ();
		price.text = cost.ToString () + Trl.credits_letter;
		price.transform.parent.gameObject.SetActive (cost > 0);
		disabledButton.SetActive (cost < 1);
	}
	
	public static int MissingAllAmmoCost ()
	{
		PlayerShip[] ships = Player.GetShipsInCurrentBase ();
		int price = 0;
		
		foreach (PlayerShip ship in ships)
			price += ship.GetFullReloadPrice ();
		
		return price;
	}
	
	public void ReloadAll ()
	{
		StartCoroutine (Reload ());
	}
	
	IEnumerator Reload (bool forFree = false)
	{
		if (!forFree) {
			Dialogue.ShowYesNo ("tD_ReloadAllQuestion");
			
			while (Dialogue.IsVisible ())
				yield return null;
			
			if (!Dialogue.result)
				yield break;
			
			GoldManager.TryToPay (cost);
			
			if (GoldManager.PaymentFailed ())
				yield break;
		}
		
		ReloadAllShips ();
		price.transform.parent.gameObject.SetActive (false);
		disabledButton.SetActive (true);
		gameObject.SendMessage ("UpdateShipsList");
	}
	
	public static void ReloadAllForFree ()
	{
		if (instance != null && instance.gameObject.activeSelf)
			instance.StartCoroutine (instance.Reload (true));
		else
			ReloadAllShips ();
	}
	
	static void ReloadAllShips ()
	{
		PlayerShip[] ships = Player.GetShipsInCurrentBase ();
		
		foreach (PlayerShip ship in ships)
			ship.ReloadAll ();
		
		PlayerShipsInBase.RefreshPlayerPlane (false);
		// Shown whenever this runs, even if no ship needed ammunition.
		Dialogue.Show ("tD_G_Ship_Reloaded");
	}
	
	/// <summary>
	/// True as soon as any ship at the base has a nonzero full reload price.
	/// </summary>
	public static bool NeedRelad ()
	{
		PlayerShip[] ships = Player.GetShipsInCurrentBase ();
		
		foreach (PlayerShip ship in ships)
			if (ship.GetFullReloadPrice () > 0)
				return true;
		
		return false;
	}
}
