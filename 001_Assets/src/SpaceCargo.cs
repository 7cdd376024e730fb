/*
 * Keeps a static pool of dropped wares on a component created on the first Drop. Get removes and
 * returns a random ware, or eWare.num if the pool is empty or was never created.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpaceCargo : MonoBehaviour
{
	List<eWare> spaceCargo;
	static SpaceCargo instance;

	void Awake()
	{
		instance = this;
		spaceCargo = new List<eWare>();
	}
	
	static void Init()
	{
		GameObject go = new GameObject();
		// AddComponent runs Awake immediately on the new active object, so instance is set before
		// Drop uses it.
		go.AddComponent<SpaceCargo>();
	}
	
	static public void Drop(eWare ware)
	{
		if(!instance)Init();
		instance.spaceCargo.Add(ware);
	}
	
	static public eWare Get()
	{
		if(!instance || instance.spaceCargo.Count < 1)
			return eWare.num;
		int i = Random.Range(0, instance.spaceCargo.Count);
		eWare ret = instance.spaceCargo[i];
		instance.spaceCargo.RemoveAt(i);
		return ret;
	}
}
