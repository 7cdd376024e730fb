/*
 * Keeps the icon active only while PulsateMapButton.CanPulsate is true, checking every frame. This
 * only happens in PC UI mode; with no icon or another mode, the component removes itself at Start.
 */
using UnityEngine;

public class ShowPCMapIcon : MonoBehaviour
{
	public GameObject icon;
	bool pulsate = false;
	void Start()
	{
		if(icon != null && PlaneSteering.instance.GetUIMode() == PlaneSteering.eUI.PC)
		{
			pulsate = PulsateMapButton.CanPulsate();
			icon.SetActive(pulsate);
		}
		else
			Destroy(this);
	}
	
	void Update()
	{
		if(pulsate != PulsateMapButton.CanPulsate())
		{
			pulsate = PulsateMapButton.CanPulsate();
			icon.SetActive(pulsate);
		}
	}
}
