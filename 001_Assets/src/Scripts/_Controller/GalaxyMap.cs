using UnityEngine;

/** Marks the galaxy map window for gamepad navigation (ControllerSelectionWindow). */
public class GalaxyMap : MonoBehaviour {
}
