using UnityEngine;

public class TutorialHandMaterial : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Only the macOS non-Steam build swaps the material; otherwise the renderer keeps its own.
		if (Platform.macOsStandalone && !Platform.steam)
		{
			// set the tutorial assets to specific material
			Material m = Resources.Load("UI/UI_hand_arrow") as Material;
			Renderer r = GetComponent<Renderer>();
			if(r != null && m != null)
			{
				r.material = m;
			}
		}
	}
}
