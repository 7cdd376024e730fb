/*
 * Keeps the screen orientation in step with the device's physical orientation, limited to the
 * orientations whose flags are set. Start logs the object's hierarchy path, keeps the object
 * across scene loads and applies the current orientation; Update calls AdjustOrientation again
 * only when the device orientation differs from the last one seen.
 */
using UnityEngine;

public class MUI_AutoRotation1 : MonoBehaviour
{
	/// <summary>
	/// Last device orientation read; Update compares against it so the screen is adjusted only on a
	/// change.
	/// </summary>
	private DeviceOrientation orientation;
	public bool landscapeRight = true;
	public bool landscapeLeft = true;
	public bool portrait;
	public bool portraitUpsideDown;

	// Use this for initialization
	public void Start()
	{
		string name = this.gameObject.name;
		// Prepends each parent's name, building a path such as Root/Panel/Object for the log.
		for ( Transform t = this.transform.parent; t != null; t = t.parent )
			name = t.gameObject.name + "/" + name;
		Debug.LogError( "autoRotation on object " + name );

		DontDestroyOnLoad( gameObject );
		AdjustOrientation();
	}

	// Update is called once per frame
	public void Update()
	{
		if ( orientation != Input.deviceOrientation )
		{
			AdjustOrientation();
		}
	}

	public void AdjustOrientation()
	{
		orientation = Input.deviceOrientation;

		// A disabled flag or an already matching screen orientation leaves the screen untouched;
		// face-up, face-down and unknown fall to default and change nothing.
		switch ( orientation )
		{
			case DeviceOrientation.LandscapeLeft:
				if ( landscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft )
					Screen.orientation = ScreenOrientation.LandscapeLeft;
				else
					return;
				break;

			case DeviceOrientation.LandscapeRight:
				if ( landscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight )
					Screen.orientation = ScreenOrientation.LandscapeRight;
				else
					return;
				break;

			case DeviceOrientation.Portrait:
				if ( portrait && Screen.orientation != ScreenOrientation.Portrait )
					Screen.orientation = ScreenOrientation.Portrait;
				else
					return;
				break;

			case DeviceOrientation.PortraitUpsideDown:
				if ( portraitUpsideDown && Screen.orientation != ScreenOrientation.PortraitUpsideDown )
					Screen.orientation = ScreenOrientation.PortraitUpsideDown;
				break;

			default:
				return;
		}
	}
}
