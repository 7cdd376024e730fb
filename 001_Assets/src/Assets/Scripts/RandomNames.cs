/*
 * Builds ship and station names from an integer index. The remainder by the name list picks the
 * base name, and the quotient, wrapped by the suffix list, picks the suffix. A negative index
 * draws a random one, and a given index always gives the same name. Outposts and depots use the
 * station scheme.
 */
using UnityEngine;

class RandomNames
{
	static readonly string[] shipNames = { 
		"Stella Prime",
		"Anubis",
		"Medusa",
		"Sally",
		"Amadeus",
		"Bishop",
		"Conqueror",
		"Zephyr",
		"Aquitaine",
		"Trailblazer",
		"SC Observer",
		"Pinnacle",
		"Bravery",
		"Millenium",
		"Revenant",
		"Cydonia",
		"Wisdom",
		"Star Finder",
		"Hurricane",
		"Cain",
		"Harlequin",
		"Pandora",
		"Wolf",
		"Pennsylvania",
		"Messenger",
		"Agatha",
		"Agamemnon",
		"Toranaga",
		"Akira",
		"Thors Hammer",
		"Ares",
		"Intruder",
		"Blazing Rocket",
		"White Ryvius",
		"Blazing Trawler",
		"Wyvern",
		"Athena",
		"Royal Lucius",
		"Argo",
		"Elizabeth",
		"Endeavor",
		"Anna",
		"Optima Prime",
		"Yamato",
		"Enterprise",
		"Pegasus",
		"Delta Hulk",
		"Dark Sun",
		"Piranha",
		"Blazing Flame",
		"Gamma Verne",
		"Dominator",
		"Devastator",
		"Iris",
		"Archimedes",
		"Dark Aegean",
		"Thor",
		"Odin",
		"Zeus",
		"Hades",
		"Amun Ra"
	};
	
	/// <summary>
	/// Seven of these thirteen entries are empty, so most random ship names have no suffix.
	/// </summary>
	static readonly string[] addons = {
		"",
		"",
		"",
		"",
		"",
		"",
		"",
		" Q",
		" I",
		" II",
		" IV",
		" A",
		" B"
	};
	
	static readonly string[] stationNames = {
		"Alfa",
		"Beta",
		"Gamma",
		"Delta",
		"Omega",
		"Canaan",
		"Terminus",
		"Rune",
		"Terminus",
		"Mammoth",
		"Iris",
		"Visage",
		"Terminus",
		"Epiphany",
		"Burrow",
		"Janus",
		"Asteria",
		"Crescent",
		"Galaxy",
		"Scout",
		"Mythos",
		"Heritage",
		"Ancestor",
		"Enigma",
		"Specter",
		"Daydream",
		"Olympus",
		"Arcadia",
		"Nimbus",
		"Nemo",
		"Lore",
		"Epitome",
		"Sancus",
		"Spire",
		"Pilgrim",
		"Glory",
		"Elysium",
		"Genesis",
		"Arcadis",
		"Escort",
		"Utopis",
		"Radiance",
		"Torus",
		"Settler",
		"Magni",
		"Nebula",
		"Selene",
		"Eternity",
		"Illume",
		"Nemo",
		"Prism",
		"Valhalla",
		"Ecstasis",
		"Anemone",
		"Aeon",
		"Paradox",
		"Sol",
		"Heritage",
		"Alliance",
		"Luna",
		"Aeris",
		"Ignis",
		"Genius",
		"Juno",
		"Radiance",
		"Miracle",
		"Settler",
		"Nott",
		"Ancestor",
		"Minerva",
		"Vanquish",
		"Miracle",
		"Neo",
		"Valhalla",
		"Shu",
		"Canaan",
		"Gaia",
		"Spectacle"
	};
	
	static readonly string[] stationAddons = {
		" Q",
		" I",
		" II",
		" IV",
		" V",
		" VI",
		" XII",
		" IX",
		" A",
		" B",
		" C",
		" X",
		" D",
		" colony",
		" terminal",
		" base"
	};
	
	/// <summary>
	/// With 61 ship names, index 500 gives shipNames[12] "Bravery" plus addons[500 / 61 = 8] " I",
	/// so "Bravery I"; index 70 gives "Trailblazer" with an empty suffix.
	/// </summary>
	public static string GetShipName (int i = -1)
	{
		if (i < 0)
			i = GetRandomShipIndex ();
		return shipNames [i % shipNames.Length]
			+ addons [i / shipNames.Length % addons.Length];
	}
	
	public static int GetRandomShipIndex ()
	{
		// The exclusive upper bound makes every name and suffix pair reachable exactly once.
		return Random.Range (0, shipNames.Length * addons.Length);
	}
	
	public static int GetRandomStationIndex ()
	{
		return Random.Range (0, stationNames.Length * stationAddons.Length);
	}
	
	/// <summary>
	/// With 78 station names, index 100 gives stationNames[22] "Ancestor" plus stationAddons[1] "
	/// I"; repeated entries mean different indices can yield the same name.
	/// </summary>
	public static string GetStationName (int i = -1)
	{
		if (i < 0)
			i = GetRandomStationIndex ();
		return stationNames [i % stationNames.Length]
			+ stationAddons [i / stationNames.Length % stationAddons.Length];
	}
	
	public static string GetOutpostName (int i = -1)
	{
		return GetStationName (i);
	}
		
	public static string GetDepotName (int i = -1)
	{
		return GetStationName (i);
	}
}
