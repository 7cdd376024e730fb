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
			Renderer component = item.GetComponent<Renderer>();
			if (component != null)
			{
				ChangeInRenderer(component);
			}
			ChangeInChildren(item);
		}
	}

	private void ChangeInRenderer(Renderer r)
	{
		Material[] sharedMaterials = r.sharedMaterials;
		bool flag = false;
		for (int num = sharedMaterials.Length - 1; num >= 0; num--)
		{
			Material nationMaterial = Nations.GetNationMaterial(nation, sharedMaterials[num]);
			if (!(nationMaterial == null))
			{
				sharedMaterials[num] = nationMaterial;
				flag = true;
			}
		}
		if (flag)
		{
			r.sharedMaterials = sharedMaterials;
		}
	}
}
