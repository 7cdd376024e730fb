/*
 * Holds prefabs for one nation and equipment type, and hands out a random one.
 */
using UnityEngine;

public class EquipmentList : MonoBehaviour
{
	public eNation nation;

	public eqType type;

	public GameObject[] prefab;

	public GameObject Get()
	{
		// The integer Range excludes its upper bound, so every index can be picked.
		return prefab[Random.Range(0, prefab.Length)];
	}

	public bool Fit(eNation n, eqType t)
	{
		if (n == nation)
		{
			return t == type;
		}
		return false;
	}

	public void UpdateName()
	{
		base.gameObject.name = nation.ToString() + "__" + type;
	}
}
