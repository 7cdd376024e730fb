/*
 * Tints this renderer's "_Color2" by the player's current plane body: color[0] if it has a plasma
 * gun, color[1] otherwise. Update runs Change only when the body reference changes, so the
 * material is set once per plane switch.
 */
using UnityEngine;

public class CannonTemperatureColor : MonoBehaviour
{
	public Color[] color;
	private Renderer _renderer;
	private PlaneBody body;

	private void Awake()
	{
		_renderer = GetComponent<Renderer>();
	}

	private void Update()
	{
		if (body != PlayerSquadron.GetPlaneBody())
		{
			Change();
		}
	}

	private void Change()
	{
		body = PlayerSquadron.GetPlaneBody();
		if (!(body == null))
		{
			Weapons weapons = body.GetComponent<Weapons>();
			if (!(weapons == null))
			{
				int colorIndex = 1;
				if (weapons.Has(eCannonType.plasmaGun))
				{
					colorIndex = 0;
				}
				_renderer.material.SetColor("_Color2", color[colorIndex]);
			}
		}
	}
}
