/*
 * Counts and removes cargo wares across the player's ships. It uses the ships in the current base
 * while docked and the flying ships otherwise. Cargo is kept only as each ship's save string, so
 * every call parses it into a Shop to read or edit it, and removal writes the changed string back
 * to the ship.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerCargoHelper : MonoBehaviour {
	public static int GetWareCount(eWare w) {
		var ships = GetActiveShipsList();
		return GetWareCountInShips(ships, w);
	}
	
	public static PlayerShip[] GetActiveShipsList() {
		if (Player.IsInBase()) {
			return Player.GetShipsInCurrentBase();
		} else {
			return Player.GetFlyingShips();
		}
	}
	
	private static int GetWareCountInShips(PlayerShip[] ships, eWare w) {
		int sum = 0;
		for (int i = 0; i < ships.Length; i++) {
			var s = ships[i];
			// An empty save string is refilled from the prefab's cargo hold. A ship whose prefab
			// has no hold stays empty and is skipped.
			if (s.cargoSaveString.Length < 1) {
				s.FixCargoSaveString();
				if (s.cargoSaveString.Length < 1) {
					continue;
				}
			}

			Shop cargoShop = new Shop(s.cargoSaveString, true);
			sum += cargoShop.GetNum(w);
		}
		return sum;
	}
	
	public static int GetWaresCountInShip(PlayerShip ship) {
		if (ship.cargoSaveString.Length < 1) {
			ship.FixCargoSaveString();
			if (ship.cargoSaveString.Length < 1) {
				return 0;
			}
		}
		var shop = new Shop(ship.cargoSaveString, true);
		return shop.GetAllWaresNum();
	}
	
	public static void RemoveWare(eWare w, int amount) {
		var ships = GetActiveShipsList();
		RemoveWareInShips(ships, w, amount);
	}
	
	/// <summary>
	/// Takes wares from ships in array order until the amount is met, and writes each changed
	/// string back. If the ships hold fewer than asked, everything available is removed and the
	/// shortfall is ignored. Example: amount 5 with ships holding 3 and 4 leaves 0 and 2.
	/// </summary>
	public static void RemoveWareInShips(PlayerShip[] ships, eWare w, int amount) {
		for (int i = 0; i < ships.Length; i++) {
			var s = ships[i];
			if (s.cargoSaveString.Length < 1) {
				s.FixCargoSaveString();
				if (s.cargoSaveString.Length < 1) {
					continue;
				}
			}

			Shop cargoShop = new Shop(s.cargoSaveString, true);
			var n = cargoShop.GetNum(w);
			if (n >= 1) {
				if (amount < n) {
					n = amount;
				}
				cargoShop.Add(w, -n);
				amount -= n;
				s.cargoSaveString = cargoShop.GetSaveString();

				if (amount < 1) {
					return;
				}
			}
		}
	}
}
