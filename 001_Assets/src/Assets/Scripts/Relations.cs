/*
 * Keeps nation relations in a static array and serializes them to a pipe-separated string; absent
 * pairs count as neutral. SetRelation updates an existing pair in place or stores a new
 * non-neutral one. A new pair reuses a slot whose relation has become neutral before the array
 * grows.
 */
using System;
using UnityEngine;

[Serializable]
public class Relations
{
	static Relation[] relations;
	
	public static void Init ()
	{
		relations = null;
	}
	
	/// <summary>
	/// Format is R|count| then nation A, nation B and relation as ints, each followed by |; one
	/// pair 1, 2 at value 3 gives "R|1|1|2|3|".
	/// </summary>
	public static string GetSaveString ()
	{
		if (relations == null || relations.Length < 1)
			return "R|0|";
		
		string s = "R|";
		s += relations.Length + "|";
		foreach (Relation r in relations) 
			s += ((int)r.clanA) + "|" + ((int)r.clanB) + "|" + ((int)r.relation) + "|";
	
		return s;
	}
	
	public static bool LoadFromString (string s)
	{
		Init ();
		string[] p = s.Split ('|');
		
		// The empty save "R|0|" splits into three parts, so it returns false and leaves relations
		// null, which reads as all neutral.
		if (p.Length < 4)
			return false;
		
		int relationCount = int.Parse (p [1]);
		relations = new Relation[relationCount];
		
		for (int a =0; a<relationCount*3; a+=3)
			relations [a / 3] = new Relation ((eNation)int.Parse (p [2 + a]), (eNation)int.Parse (p [3 + a]), (eRelation)int.Parse (p [4 + a]));
			
		return true;
	}
	
	static void AddRelationToArray (Relation r)
	{
		if (relations == null) {
			relations = new Relation[1];
			relations [0] = r;
			return;
		}
		
		int a = 0;
		
		for (a=0; a < relations.Length; a++)
			if (relations [a].relation == eRelation.neutral) {
				relations [a] = r;
				return;
			}

		Relation[] rt = relations;
		relations = new Relation[rt.Length + 1];
		for (a=0; a < rt.Length; a++)
			relations [a] = rt [a];
		relations[a] = r;
	}
	
	static Relation GetRelation (eNation clanA, eNation clanB)
	{
		if (relations == null)
			return null;
		
		foreach (Relation r in relations)
			if (r.IsBetween (clanA, clanB))
				return r;
		
		return null;
	}
	
	public static eRelation GetRelationVal (eNation clanA, eNation clanB)
	{
		Relation r = GetRelation (clanA, clanB);
		if (r == null)
			return eRelation.neutral;
		return r.relation;
	}
	
	public static void SetRelation (eNation clanA, eNation clanB, eRelation relation)
	{
		Relation r = GetRelation (clanA, clanB);
		
		// New neutral pairs are not stored, since a missing pair already reads as neutral.
		if (r == null) {
			r = new Relation (clanA, clanB, relation);
			if (relation != eRelation.neutral)
				AddRelationToArray (r);
		} else
			r.SetRelation (relation);
	}
	
	public static bool HasEnemy (eNation n)
	{
		if (relations == null || relations.Length < 1)
			return false;
		
		foreach (Relation r in relations)
			if (r.relation == eRelation.war && r.IsClan (n))
				return true;
		
		return false;
	}
	
	/// <summary>
	/// Returns the other side of the first war relation in array order, or eNation.union if there
	/// is none.
	/// </summary>
	public static eNation GetRandomEnemyOf (eNation n)
	{
		foreach (Relation r in relations)
			if (r.relation == eRelation.war && r.IsClan (n))
				if (r.clanA == n)
					return r.clanB;
				else
					return r.clanA;
		
		return eNation.union;
	}
}
