/*
 * Keeps, per fleet id, the nation whose colours that fleet shows, falling back to the caller's
 * nation when none is set, and saves the map as one string that LoadFromString reads back after
 * clearing it.
 */
using System.Collections.Generic;

/** Per-fleet paint: the nation whose colours a fleet's ships wear instead of their own. */
public static class FleetColor {
	static Dictionary<string, eNation> colors = new Dictionary<string, eNation>();

	public static void Init() {
		colors.Clear();
	}

	public static void Add(string fleetId, eNation nation) {
		colors[fleetId] = nation;
	}

	public static void Remove(string fleetId) {
		colors.Remove(fleetId);
	}

	public static eNation GetNation(string fleetId, eNation fallback) {
		eNation n;
		if (fleetId != null && colors.TryGetValue(fleetId, out n))
			return n;
		return fallback;
	}

	// "fleetId@nation|" per fleet
	public static string GetSaveString() {
		string s = "";
		foreach (KeyValuePair<string, eNation> p in colors)
			s += p.Key + "@" + (int)p.Value + "|";
		return s;
	}

	public static void LoadFromString(string s) {
		Init();
		foreach (string item in s.Split('|')) {
			string[] a = item.Split('@');
			// Pieces without exactly one '@', such as the empty one after the last '|', are
			// skipped.
			if (a.Length == 2)
				colors[a[0]] = (eNation)int.Parse(a[1]);
		}
	}
}
