using UnityEngine;

// UI scaling settings: the chosen test resolution (0 = the screen's own) and the render downscale it implies (1 = none).
public class MUI_setup_Scaler : MonoBehaviour
{
	/// <summary>
	/// Static, so the choice is shared by all instances and outlives scene loads.
	/// </summary>
	public static int currTestResolutionsIndex = 0;
	public static int testResolutionDownscale = 1;
}
