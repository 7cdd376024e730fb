/*
 * Lists the candidate cannons of one hard point as CannonToMountTag entries stacked downward, for
 * the ship currently selected in base. The hard point comes from a static field shared by all
 * instances and set through SetHardPoint. In shop mode, Rebuild replaces it with the ship's first
 * hard point. Rebuilding happens on enable and whenever the selected ship's Weapons changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponToMountTagBuilder : MonoBehaviour 
{
	public CannonToMountTag	prefab;
	public GameObject thisWindow;
	public GameObject previousWindow;


	GameObject tags;

	Weapons weapons;

	public bool	shipInShop;
	
	/// <summary>
	/// Because this field is static, a hard point chosen elsewhere stays in effect until the next
	/// SetHardPoint call or shop-mode Rebuild.
	/// </summary>
	static HardPoint	currentHardPoint;

	public static void SetHardPoint(HardPoint hp)
	{
		currentHardPoint = hp;
	}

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

		prefab.gameObject.SetActive(false);
		
		weapons = PlayerShipsInBase.currentShip.GetComponent<Weapons>();

		// The empty container is created before the early returns, so a ship without Weapons or
		// without a current hard point shows an empty list rather than the previous one.
		tags = new GameObject();
		tags.transform.parent = transform;
		tags.transform.localPosition = Vector3.zero;
		tags.name = "CANNON TAGS";


		if(weapons == null)
		{
			return;
		}

		float y = 0;

		if(shipInShop)
		{
			currentHardPoint = weapons.GetFirstHardPoint();
		}

		if(currentHardPoint == null)
		{
			return;
		}

		List<Cannon> lc = currentHardPoint.GetCannonsList();
		if(lc != null && lc.Count > 0)
		{
			foreach(Cannon c in lc)
			{
				y -= CreateTag(y, c);
			}
		}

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

	/// <summary>
	/// Returns the tag's height times MUI_data.scale, the spacing that Rebuild subtracts from y.
	/// Every tag is set up against the same currentHardPoint.
	/// </summary>
	float CreateTag(float y, Cannon c)
	{
		GameObject g = Instantiate(prefab.gameObject, prefab.transform.position+Vector3.up*y, prefab.transform.rotation);
		g.transform.parent = tags.transform;
		g.SetActive(true);
		
		CannonToMountTag	ct = g.GetComponent<CannonToMountTag>();
		ct.Setup(c, currentHardPoint);

		g.transform.localScale *= MUI_data.scale;
		return ct.GetHeight() * MUI_data.scale;
	}
}
