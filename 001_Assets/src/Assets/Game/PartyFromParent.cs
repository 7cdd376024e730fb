/*
 * Copies the party of each ancestor Hull onto this object's Hull after three frames; the topmost
 * ancestor is applied last, so its party is the one kept.
 */
using UnityEngine;
using System.Collections;

public class PartyFromParent : MonoBehaviour 
{
	public bool addToRadar = true;
	
	System.Collections.IEnumerator Start()
	{
		Hull h = this.GetComponent<Hull>();
		if (h == null) yield break;
		
		yield return null;yield return null;yield return null;
		
		Transform tr = this.transform.parent; 
		while(tr)
		{
			Hull ht = tr.GetComponent<Hull>();
			tr = tr.parent;
			if (ht == null) continue;
			
			h.SetParty(ht.party);
			if (addToRadar)
			h.AddToRadar();
		}
	}
}
