/*
 * The static flag is true while an instance is enabled.
 */
using UnityEngine;

public class ResourcesMenu : MonoBehaviour {
	public static bool isOpen = false;
	public void OnEnable() {
		isOpen = true;
	}

	public void OnDisable() {
		isOpen = false;
	}
}
