using UnityEngine;
using System.Collections.Generic;

/** A weapon slot ("_HardPoint" object): its child cannons are alternatives, one of them (or none) is mounted and active. */
public class HardPoint : MonoBehaviour 
{
	List<Cannon>	cannons;
	Cannon			activeCannon;

	public List<Cannon> GetCannonsList()
	{
		if(cannons == null)
		{
			cannons = new List<Cannon>(GetComponentsInChildren<Cannon>(true));
			foreach(Cannon c in cannons)
			{
				if(activeCannon == null && c.gameObject.activeSelf)
				{
					activeCannon = c;
				}
				else
				{
					c.gameObject.SetActive(false);
				}
			}
		}
		return cannons;
	}

	public Cannon GetActiveCannon()
	{
		GetCannonsList();
		return activeCannon;
	}

	public int GetActiveCannonIndex()
	{
		return GetCannonsList().IndexOf(activeCannon);
	}

	public bool ContainsCannon(Cannon c)
	{
		return GetCannonsList().Contains(c);
	}

	public bool IsActiveCannon(Cannon c)
	{
		return c != null && GetActiveCannon() == c;
	}

	public bool isEmpty()
	{
		return GetActiveCannon() == null;
	}

	public void SetActiveCannon(int index, Weapons weapons)
	{
		if(index < 0 || index >= GetCannonsList().Count)
		{
			return;
		}
		SetActiveCannon(cannons[index], weapons);
	}

	// mounts c; the weapons' cannon list swaps the old one for it
	public void SetActiveCannon(Cannon c, Weapons weapons)
	{
		if(!ContainsCannon(c) || c == activeCannon)
		{
			return;
		}
		if(activeCannon != null)
		{
			activeCannon.gameObject.SetActive(false);
			if(weapons != null)
			{
				weapons.RemoveCannon(activeCannon);
			}
		}
		activeCannon = c;
		c.gameObject.SetActive(true);
		if(weapons != null)
		{
			weapons.AddCannon(c);
		}
	}
}
