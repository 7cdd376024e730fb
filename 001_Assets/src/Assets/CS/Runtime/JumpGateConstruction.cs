/*
 * Shows the construction phase of the current jump gate that matches its percent complete, and
 * switches the trigger and docking setup depending on whether the gate is at 100.
 */
using UnityEngine;

public class JumpGateConstruction : MonoBehaviour
{
	public JumpGateTrigger jumpGateTrigger;
    public GameObject dockingTrigger;
    public GameObject[] phases;

	void Awake()
	{
		JumpGate jg = JumpGates.GetCurrent();

		HideAll();

		if (jg == null)
		{
			Debug.LogError("JumpGate is null- something went wrong");
			return;
		}

		// Integer division gives these results: 57 percent becomes (57 - 4) / 10 = 5, 100 becomes
		// 9, and anything below 14 becomes 0. The phases array therefore needs ten entries.
		int id = Mathf.Clamp((jg.GetPercent() - 4) / 10, 0, 9);
		phases[id].SetActive(true);

		// Below 100, the trigger's free flag is set and docking stays available. At 100 or above,
		// free is cleared and the docking trigger is hidden.
		if (jg.GetPercent() < 100)
		{
			jumpGateTrigger.free = true;
		}
		else
		{
			jumpGateTrigger.free = false;
            dockingTrigger.SetActive(false);
		}
	}

	void HideAll()
	{
		foreach(GameObject go in phases)
			go.SetActive(false);
	}
}
