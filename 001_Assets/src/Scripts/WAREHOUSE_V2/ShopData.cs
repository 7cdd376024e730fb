/*
 * Pairs a Shop with the player ship whose cargo it holds (null for the base's shop), a display
 * name and a capacity. When wares are added, it keeps that ship's cargoSaveString in step with the
 * shop.
 */
using UnityEngine;

public class ShopData {
	public Shop shop;
	public PlayerShip ship;
	public string shipName;
	public int capacity;


	public ShopData(Shop shop, PlayerShip ship, string shipName, int capacity)
	{
		this.shop = shop;
		this.ship = ship;
		this.shipName = shipName;
		this.capacity = capacity;
	}

	public int GetFreeSpace()
	{
		return capacity - shop.GetAllWaresNum();
	}

	public bool IsShipOrPlayerBase() {

		if(ship != null) return true;

		return IsPlayerBase();
	}

	public bool IsPlayerBase()
	{
		Fleet fleet = FleetManager.GetFleetByID(Player.GetDockFleetID());
		if (fleet != null && fleet.IsPlayerFleet())
		{
			return true;
		}
		return false;
	}

	public void Add(eWare w, int capacity)
	{
		shop.Add(w, capacity);
		if (ship != null)
			ship.cargoSaveString = shop.GetSaveString();
	}
}
