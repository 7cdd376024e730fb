/*
 * Holds one relation value for an unordered pair of nations; IsBetween matches either order and
 * IsClan matches either side.
 */
using System;

[Serializable]
public class Relation
{
	public eRelation relation;
	public eNation clanA;
	public eNation clanB;
			
	public Relation (eNation iclanA, eNation iclanB, eRelation  r)
	{
		clanA = iclanA;
		clanB = iclanB;
		relation = r;
	}
	
	public bool IsBetween (eNation a, eNation b)
	{
		if (a == clanA && b == clanB)
			return true;
		if (a == clanB && b == clanA)
			return true;
		return false;
	}
	
	public bool IsClan (eNation a)
	{
		if (a == clanA || a == clanB)
			return true;
		return false;
	}
	
	public void SetRelation (eRelation r)
	{
		
		relation = r;
	}
}
