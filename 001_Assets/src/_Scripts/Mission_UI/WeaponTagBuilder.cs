/*
 * Builds a vertical list of CannonTag UI entries for the ship currently selected in base: one per
 * empty hard point, then one per cannon paired with its hard point. Rebuild runs on enable and
 * whenever the selected ship's Weapons differs from the cached one, replacing the whole container.
 * Each CreateTag returns its scaled height, which is subtracted from y so the next tag sits below
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponTagBuilder : MonoBehaviour 
{
	public CannonTag	prefab;
	
	GameObject tags;

	Weapons weapons;

	void OnEnable()
	{
		Rebuild();
	}

	void Update()
	{
		if(PlayerShipsInBase.currentShip != null && weapons != PlayerShipsInBase.currentShip.GetComponent<Weapons>())
		{
			Rebuild();
		}
	}

	void Rebuild()
	{
		if(tags != null)
		{
			Destroy(tags);
		}
		
		tags = new GameObject();
		tags.transform.parent = transform;
		tags.transform.localPosition = Vector3.zero;
		tags.name = "CANNON TAGS";		
		
		// The prefab serves only as a template: it is hidden, while each clone is activated.
		prefab.gameObject.SetActive(false);
		
		weapons = PlayerShipsInBase.currentShip.GetComponent<Weapons>();
		if(weapons == null)
		{
			return;
		}
		
		float y = 0;
		
		List<HardPoint> l = weapons.GetHardPointsList();
		if(l != null && l.Count > 0)
		{
			foreach(HardPoint h in l)
			{
				if(h.isEmpty())
				{
					y -= CreateTag(y, null, h);
				}
			}
		}

		List<Cannon> lc = weapons.GetCannonsList();
		if(lc != null && lc.Count > 0)
		{
			foreach(Cannon c in lc)
			{
				// A cannon that no hard point contains gets a null hard point from
				// GetHardPointForCannon.
				y -= CreateTag(y, c, weapons.GetHardPointForCannon(c));
			}
		}

		// Once the tags exist, an enclosing scroll area resizes to fit them and a controller
		// selection window is told that its contents changed.
		MUI_ClippedScroll	mcs = gameObject.GetComponentInParent<MUI_ClippedScroll>();
		if(mcs != null)
		{
			mcs.AutoAdjustToContents(true);
		}
		ControllerSelectionWindow cs = gameObject.GetComponentInParent<ControllerSelectionWindow>();
		if(cs != null)
		{
			cs.OnChangedContents();
		}
	}

	float CreateTag(float y, Cannon c, HardPoint hp = null)
	{
		GameObject g = Instantiate(prefab.gameObject, prefab.transform.position+Vector3.up*y, prefab.transform.rotation);
		g.transform.parent = tags.transform;
		g.SetActive(true);
		
		CannonTag	ct = g.GetComponent<CannonTag>();
		if(c != null)
		{
			ct.Setup(c, hp);
		}
		else
		{
			ct.SetupEmptyHardPoint(hp);
		}

		g.transform.localScale *= MUI_data.scale;
		return ct.GetHeight() * MUI_data.scale;
	}
}
