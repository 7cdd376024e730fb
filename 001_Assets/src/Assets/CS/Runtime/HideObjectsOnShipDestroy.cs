/*
 * Registers with the ship's Hull so that, when it is destroyed, every descendant object named
 * objectName is deactivated.
 */
using UnityEngine;

public class HideObjectsOnShipDestroy : MonoBehaviour
{
	public string objectName = "_Engines";

    void Awake()
    {
        Hull.Get(transform).SetDestroyCallback(new Hull.Delegate(Destroy));
    }

    void Destroy()
    {
        HideEngines(transform);
    }

	/// <summary>
	/// The search goes depth-first through all descendants. A matching object is turned off and its
	/// own children are not searched.
	/// </summary>
	void HideEngines(Transform t0)
	{
		foreach (Transform t in t0)
		{
            if (t.gameObject.name == objectName)
            {
                t.gameObject.SetActive(false);
            }
            else
                HideEngines(t);
        }
    }
}
