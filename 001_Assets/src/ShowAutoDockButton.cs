/*
 * Once auto docking is unlocked, shows the button whenever DockingTrigger allows docking and
 * rechecks once per second; otherwise the whole object is deactivated.
 */
using UnityEngine;

public class ShowAutoDockButton : MonoBehaviour
{
public GameObject button;
float time;

void Start()
{
	if(!Player.HasAutoDockingUnlocked())
	{
		gameObject.SetActive(false);
		return;
	}

	button.SetActive(false);	
	time = Time.time + 1;
}

void Update()
{
	if(time>Time.time)
	return;
	
	time = Time.time + 1;

	button.SetActive(DockingTrigger.IsDockingAllowed());
}
}
