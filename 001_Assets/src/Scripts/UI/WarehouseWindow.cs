/*
 * Rebuilds the warehouse's list of stores each time it is enabled and shows two of them, one in
 * the upper WarehouseList and one in the lower, with a TransactionWindow trading between them.
 * Entry 0 is the base's cargo shop, or the warehouse when docked at the player's own base. Each
 * docked ship with cargo data follows it. The Next and Prev methods cycle one side with wraparound
 * and skip the entry shown on the other side. UpdateShops repairs both indices and passes the
 * chosen pair on.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarehouseWindow : MonoBehaviour
{
	List<ShopData> shops;

	int shopUpIndex;
	/// <summary>
	/// The upper side starts on entry 0 and the lower side on entry 1.
	/// </summary>
	int shopDownIndex = 1;

	public TransactionWindow transactionWindow;
	public WarehouseList shopUp;
	public WarehouseList shopDown;

	/// <summary>
	/// Holds the Player.GetTime value of the last restock. It is static, so it survives between
	/// openings.
	/// </summary>
	public static int lastFillTime = 0;

	public GameObject nextPrevButtons;


	static GameObject instance;
	public static bool IsVisible()
	{
		if (instance == null)
		{
			return false;
		}
		return instance.activeInHierarchy;
	}


    private void Awake()
    {
		instance = gameObject;
		
    }

	/// <summary>
	/// eWare.num means no ware is pending. A queued ware is added once to the cargo shop on the
	/// next opening, then cleared.
	/// </summary>
	static eWare wareOnOpen = eWare.num;
	public static void AddWareOnOpen(eWare w)
	{
		wareOnOpen = w;
	}

    void OnEnable()
	{

		PlayerShip[] ships = Player.GetShipsInCurrentBase();

		shops = new List<ShopData>();

		string shopName = "<color=#FFD33B>" + Trl.Get("tCargoShop")+ "</color>";
		// Capacity -1 keeps GetFreeSpace negative for any non-negative ware count. DoTransaction's
		// full check never blocks this entry, and WarehouseList hides its space label.
		shops.Add(new ShopData(null,null,shopName,-1));
		// ship is null here, so this only tests whether the docked fleet is the player's.
		if (shops[0].IsShipOrPlayerBase()) {
			shops[0].shipName = "<color=#FFD33B>" + Trl.Get("tWarehouse") + "</color>";
			shops[0].shop = ShopManager.AddShop(Player.GetDockFleetID());
		}
		else
		{
			shops[0].shop = ShopManager.GetShop(Player.GetDockFleetID());

			// The cargo shop is restocked only when game time has changed since the last restock.
			if (Mathf.Abs(lastFillTime - Player.GetTime()) > 0) {
				ShopFiller.Fill(shops[0].shop);
			}
			lastFillTime = Player.GetTime();
			if (wareOnOpen != eWare.num)
			{
				// Adds 3 to 7 units, because the integer Random.Range excludes 8.
				shops[0].shop.Add(wareOnOpen, Random.Range(3,8));
				wareOnOpen = eWare.num;
			}
		}

		for (int i = 0; i < ships.Length; i++)
		{
			PlayerShip ps = ships[i];
			// Ships whose cargo string is still empty after FixCargoSaveString are left out of the
			// list.
			if (ps.cargoSaveString.Length < 1) {
				ps.FixCargoSaveString();
				if (ps.cargoSaveString.Length < 1) {
					continue;
				}
			}
			Shop s = new Shop(ps.cargoSaveString, true);
			// The ship's capacity is parsed from fleetIDorMaxCapacity; int.Parse throws if that is
			// not an integer string.
			shops.Add(new ShopData(s, ps,ps.GetPlaneName(), int.Parse(s.fleetIDorMaxCapacity)));	
		}

		// Paging is only needed with three or more entries; with two, each side has one choice.
		nextPrevButtons.SetActive(shops.Count > 2);
		UpdateShops();
	}
	

	public void UpdateShops()
	{
		// If the upper index is out of range, it wraps to 0. The lower index then moves off 0, or
		// to -1 when only one entry exists.
		if (shopUpIndex >= shops.Count)
		{
			shopUpIndex = 0;
			if (shopDownIndex == shopUpIndex)
			{
				if(shops.Count > 1)
				{
					shopDownIndex = 1;
				}
				else
				{
					shopDownIndex = -1;
				}
			}
		}

		if (shopUpIndex < 0 || shopUpIndex >= shops.Count) {
			shopUp.Setup(null);
			shopDown.Setup(null);
			transactionWindow.Setup(null, null);
			return;
		}

		shopUp.Setup(shops[shopUpIndex]);

		if (shopDownIndex < 0 || shopDownIndex >= shops.Count) {

			// An invalid lower index falls back to the last entry, or to the one before it if that
			// is the upper. With 3 entries and upper at 2, lower becomes 1.
			if (shops.Count > 1)
			{
				
				shopDownIndex = shops.Count - 1;
				if (shopDownIndex == shopUpIndex)
				{
					shopDownIndex--;
				}
			}
			else
			{
				shopDownIndex = -1;
			}
		}

		// With a single entry the lower side is empty. SetupWare then sees a null shop2 and keeps
		// the trade button hidden.
		if (shopDownIndex < 0 || shopDownIndex >= shops.Count)
		{
			shopDown.Setup(null);
			transactionWindow.Setup(shops[shopUpIndex], null);
			return;
		}
		
		shopDown.Setup(shops[shopDownIndex]);
		transactionWindow.Setup(shops[shopUpIndex], shops[shopDownIndex]);
	}


	void NextUp() {

		shopUpIndex++;

		if (shopUpIndex >= shops.Count)
		{
			shopUpIndex = 0;
		}

		// Steps again to skip the entry the lower side shows.
		if (shopUpIndex == shopDownIndex)
		{
			NextUp();
			return;
		}

		UpdateShops();
	}


	void PrevUp()
	{

		shopUpIndex--;

		if (shopUpIndex < 0)
		{
			shopUpIndex = shops.Count - 1;
		}

		if (shopUpIndex == shopDownIndex)
		{
			PrevUp();
			return;
		}

		UpdateShops();
	}


	void NextDown() {

		shopDownIndex++;

		if (shopDownIndex >= shops.Count)
		{
			shopDownIndex = 0;
		}

		if (shopUpIndex == shopDownIndex)
		{
			NextDown();
			return;
		}

		UpdateShops();
	}

	void PrevDown() {

		shopDownIndex--;

		if (shopDownIndex < 0)
		{
			shopDownIndex = shops.Count - 1;
		}

		if (shopUpIndex == shopDownIndex)
		{
			PrevDown();
			return;
		}

		UpdateShops();
	}
}
