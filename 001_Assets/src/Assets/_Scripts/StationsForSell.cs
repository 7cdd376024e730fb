using System.Collections.Generic;
using UnityEngine;

/**
 * Klasa StationsForSell służy do zarządzania stacjami (flotami w kontekście tej gry) wystawionymi
 * na sprzedaż. Klasa trzyma listę jednostek i ich aktualną cenę, a dodatkowo udostępnia metody do
 * dodawania/usuwania pozycji, sprawdzania obecności, serializacji listy do stringa oraz wczytywania
 * z powrotem z tego stringa.
 * 
 * Klasa oferuje takie kluczowe cechy:
 * 
 * -Przechowuje listę wystawionych stacji wraz z odpowiadającymi im cenami.
 * 
 * -Dostarcza funkcję do obliczania ceny stacji w zależności od liczby jednostek wydobywczych, rafinujących i pozostałych.
 * 
 * -Możliwość zserializowania/deserializowania danych do/z formatu String, co jest przydatne do zapisywania/wczytywania danych.
 * 
 * -Funkcje do dodawania/usuwania stacji z listy oraz do sprawdzania, czy dana stacja istnieje w liście.
 */

public class StationsForSell : MonoBehaviour {
    private class FleetPricePair {
        public string fleetID;
        public int price;

        public FleetPricePair(string f, int n) {
            fleetID = f;
            price = n;
        }
        /// <summary>
        /// The input is "fleetID@price". The ID must not contain '@' or '|', and a non-numeric
        /// price throws.
        /// </summary>
        public FleetPricePair(string s) /* costructor for parse string */ {
            string[] ss = s.Split('@');
            fleetID = ss[0];
            price = System.Int32.Parse(ss[1]);
        }
        public string GetSaveString() {
            return fleetID + "@" + price;
        }
    }

    private static List<FleetPricePair> list;

    public static int CalculatePrice(Fleet station) {
        // The base is 20000, plus 3500 per miner, 5000 per refiner and 2500 per other ship. For 2
        // miners, 1 refiner and 5 ships: 20000 + 7000 + 5000 + 2 × 2500 = 37000.
        int shipsPrice = 200000 / 10;
        int miners = FactoryManager.CountMiningUnits(station);
        int refiners = FactoryManager.CountRefiningUnits(station);
        // This is clamped, so the unit counts never make "others" negative.
        int others = Mathf.Max(0, station.GetShipsList().Count - (miners + refiners));
        int pricePerMiner = 350000 / 100;
        int pricePerRefiner = 500000 / 100;
        int pricePerFighter = 250000 / 100;
        int price = shipsPrice + miners * pricePerMiner + refiners * pricePerRefiner + others * pricePerFighter;
        return price;
    }
	
    public static int GetPrice(string fleetID) {
        if (list == null || list.Count < 1) {
            // An unlisted fleet, or an empty list, gets 200.
            return 200;
        }

        foreach (FleetPricePair p in list) {
            if (p.fleetID == fleetID) {
                return p.price;
            }
        }
        return 200;
    }
	
    public static void Add(string fleetID, int price) {
        if (list == null) {
            Init();
        }

        // An existing ID only gets its price updated, so Add never creates duplicates.
        foreach (FleetPricePair p in list) {
            if (p.fleetID != fleetID) continue;
            p.price = price;
            return;
        }
        list.Add(new FleetPricePair(fleetID, price));
    }
	
    public static void Remove(string fleetID) {
        if (list == null) {
            return;
        }
        for (int i = 0; i < list.Count; i++) {
            if (list[i].fleetID == fleetID) {
                list.RemoveAt(i);
            }
        }
    }
	
    public static bool Contains(string fleetID) {
        if (list == null) {
            return false;
        }
		
        for (int i = 0; i < list.Count; i++) {
            if (list[i].fleetID == fleetID) {
                return true;
            }
        }
        return false;
    }
	
    public static void Init() {
        // The existing instance is cleared rather than replaced.
        if (list != null) {
            list.Clear();
            return;
        }

        list = new List<FleetPricePair>();
    }
	
    public static string GetSaveString() {
        if (list == null || list.Count < 1) {
            return "";
        }

        string ret = "";
        foreach (FleetPricePair p in list) {
            // Every entry ends with '|', e.g. "a@100|b@200|".
            ret += p.GetSaveString() + "|";
        }
        return ret;
    }
	
    public static void LoadFromString(string s) {
        Init();
        if (s == "") {
            return;
        }
        string[] pairs = s.Split('|');
        // Length - 1 drops the empty piece after the final '|'. The input must therefore end with
        // '|', or its last entry is lost.
        for (int i = 0; i < pairs.Length - 1; i++) {
            list.Add(new FleetPricePair(pairs[i]));
        }
    }
}
