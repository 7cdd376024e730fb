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
			Weapons component = body.GetComponent<Weapons>();
			if (!(component == null))
			{
				int num = 1;
				if (component.Has(eCannonType.plasmaGun))
				{
					num = 0;
				}
				_renderer.material.SetColor("_Color2", color[num]);
			}
		}
	}
}
