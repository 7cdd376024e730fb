/*
 * Walks the whole child hierarchy depth first and replaces shared materials on each child renderer
 * with the nation's variant from Nations.GetNationMaterial. The root's own renderer is not
 * visited, and materials with no variant (null) are kept.
 */
using UnityEngine;

public class ChangeShipTexture : MonoBehaviour
{
	private eNation nation;

	public void SetNationColor(eNation n)
	{
		nation = n;
		ChangeInChildren(base.transform);
	}

	private void ChangeInChildren(Transform t0)
	{
		foreach (Transform item in t0)
		{
			Renderer itemRenderer = item.GetComponent<Renderer>();
			if (itemRenderer != null)
			{
				ChangeInRenderer(itemRenderer);
			}
			ChangeInChildren(item);
		}
	}

	private void ChangeInRenderer(Renderer r)
	{
		Material[] sharedMaterials = r.sharedMaterials;
		bool changed = false;
		for (int i = sharedMaterials.Length - 1; i >= 0; i--)
		{
			Material nationMaterial = Nations.GetNationMaterial(nation, sharedMaterials[i]);
			if (!(nationMaterial == null))
			{
				sharedMaterials[i] = nationMaterial;
				changed = true;
			}
		}
		if (changed)
		{
			// The array from sharedMaterials is a copy, so it must be assigned back for the swap
			// to take effect.
			r.sharedMaterials = sharedMaterials;
		}
	}
}
