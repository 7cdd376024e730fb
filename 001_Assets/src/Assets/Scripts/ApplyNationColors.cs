/*
 * Tints the _Color2 slot of a chosen set of renderers with a nation's colour, brightened or
 * darkened by mul.
 */
using UnityEngine;
//---------------------------------------------------------------------------------------


//---------------------------------------------------------------------------------------

public class ApplyNationColors : MonoBehaviour
{//=======================================

	public float mul = 1f;
	public Renderer[] partToPaint;
	

	public void SetNation(eNation n)
	{
		Color c = Nations.GetColor(n);
		// RGB is scaled by mul while alpha is kept, so (0.5, 0.4, 0.2, 0.8) with mul 2 becomes (1,
		// 0.8, 0.4, 0.8).
		float a = c.a;
		c *= mul;
		c.a = a;

		foreach(Renderer r in partToPaint)
		{
			// Null or destroyed renderers in the list are skipped.
			if(r)
				r.material.SetColor("_Color2", c);

		}



	}

	//---------------------------------------------------------------------------------------
}
