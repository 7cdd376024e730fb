/*
 * Keeps one reputation value per nation in a static array, indexed by the eNation value. Set and
 * Add clamp each value to 0..100.
 */
using UnityEngine;

[System.Serializable]
public class Reputation {
	static int[] reputation;
	public static void Init() {
		reputation = new int[Nations.Count];
		// Nation 0 starts at 100; every other nation starts at 1.
		reputation[0] = 100;
		for( int i = 1; i < reputation.Length; i++ )reputation[i] = 1;
	}

	public static string GetSaveString() {
		if( reputation == null || reputation.Length < 1 )return "";
		string s = "";
		// With three nations at their defaults this gives "100|1|1|", including the trailing
		// separator.
		foreach( int r in reputation )s += r.ToString() + "|";
		return s;
	} 

	public static bool LoadFromString( string s ) {
		Init();
		var ss = s.Split('|');
		if(ss.Length<2)return false;
		// Splitting a full save gives one empty piece after the last separator, and this bound
		// stops before it. Pieces that are missing keep the defaults set by Init.
		for(int i=0; i< ss.Length && i < reputation.Length; i++) {
			reputation[i] = int.Parse(ss[i]);
		}
		return true;
	}

	public static int Get(eNation n) {
		return reputation[(int)n];
	}

	public static void Add(eNation n, int val) {
		reputation[(int)n] = Mathf.Clamp(reputation[(int)n] + val, 0, 100);
	}

	public static void Set(eNation n, int val) {
		reputation[(int)n] = Mathf.Clamp(val, 0, 100);
	}
}
