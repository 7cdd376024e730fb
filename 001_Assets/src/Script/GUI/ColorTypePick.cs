/*
 * One slot in the paint menu, which is a color channel or a decal slot depending on type. Color
 * slots show the plane's current color one frame after being enabled, and decal slots at or beyond
 * the body's decalsNum are hidden. Click opens the list for this slot, moves the selection marker
 * and becomes instance, which the static SetColor then recolors.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ColorTypePick : MonoBehaviour
{
    public eColorSetup type;
    public Renderer color;
	public GameObject selection;
	public static ColorTypePick instance;

	public void OnEnable()
	{
		if ((int)type < (int)eColorSetup.eDecal1)
		{
			StartCoroutine(SetColorLater());
		}
		else
		{
			// For example, with decalsNum 2, slot eDecal1+2 gives 2 <= 2, so it is hidden.
			bool hide = (PlayerShipsInBase.planeBody.decalsNum <= ((int)type - (int)eColorSetup.eDecal1));
			GetComponent<Renderer>().enabled = !hide;
			GetComponent<BoxCollider>().enabled = !hide;
		}
	}
	public void Click()
	{
		PaintDecalList.SetID((int)type); //will make ColorSetup and show color list
		if (selection != null)
		{
			Vector3 pos = transform.position;
			pos.z = selection.transform.position.z;
			selection.transform.position = pos;
		}
		instance = this;
	}
    IEnumerator SetColorLater()
	{
		yield return null;
		SetColor();
	}
	public void SetColor()
	{
		if ((int)type < (int)eColorSetup.eDecal1)
		{
			if (PlayerShipsInBase.playerPlane.colorSetup != null)
			{
				//color list can be changed, we have to have that on enable
				Color c = PlayerShipsInBase.playerPlane.colorSetup.colors[(int)type];
				color.material.color = c;
			}
			else if (PlayerShipsInBase.playerPlane.applyColors != null)
			{
				Color c = PlayerShipsInBase.playerPlane.applyColors.GetMaterialColor((int)type);
				color.material.color = c;
			}
		}
	}
	public static void SetColor(Color c)
	{
		instance.color.material.color = c;
	}
}
