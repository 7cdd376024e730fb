/*
 * Shows the player's current plane name, refreshed once a second. The object is destroyed unless
 * the TestersShipName config flag is on and it runs in the editor or a tester account is logged
 * in.
 */
using UnityEngine;

public class CurrentShipName : MonoBehaviour
{
	TextMesh tm;
	float time;

	public void Awake()
	{
		tm = GetComponent<TextMesh>();
		tm.text = "";
		time = 0.0f;
		if (!Platform.editor && (!TestingHelper.instance || !TestingHelper.IsTesterAccountLoggedIn())
            || !GameConfig.GetConfigValueAsBool("TestersShipName"))
			Destroy(gameObject);
	}

	void Update()
	{
		if (time < Time.time)
		{
			time = Time.time + 1.0f;
			PlaneBody pb = PlayerSquadron.GetPlaneBody();
			if (pb != null)
				tm.text = pb.GetPlaneName();
		}
	}
}
