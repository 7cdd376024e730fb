/*
 * Toggles a checkbox and shows its state by swapping the renderer between its starting material,
 * taken as "on", and materialOff. When stateNum is not eCheck._NULL the state lives in MUI_data;
 * otherwise the local bool holds it. Click flips the state, repaints, then sends the new value to
 * the target.
 */
using UnityEngine;

public class MUI_Checkbox : MonoBehaviour
{
	public eCheck stateNum;

	public GameObject objectToCall;
	public string functionToCall;

	public Material materialOff;

	Material materialOn;
	Renderer r;
	bool state;

	void Awake()
	{
		if ( !r )
		{
			r = GetComponent<Renderer>();
			materialOn = r.material;
		}
	}

	void OnEnable()
	{
		ChangeMaterial();
	}

	void ChangeMaterial()
	{
		// Caches the renderer here as well, so a Set call that comes before Awake still finds it.
		if ( !r )
		{
			r = GetComponent<Renderer>();
			materialOn = r.material;
		}

		if ( stateNum != eCheck._NULL )
		{
			if ( MUI_data.Get( stateNum ) )
				r.material = materialOn;
			else
				r.material = materialOff;
		}
		else
		{
			if ( state )
				r.material = materialOn;
			else
				r.material = materialOff;
		}

		// After the material swap, tells any enclosing MUI_ClippedScroll that its contents
		// changed.
		MUI_ClippedScroll mClip = gameObject.GetComponentInParent<MUI_ClippedScroll>();
		if ( mClip != null )
		{
			mClip.ContentsChanged();
		}
	}

	void Click()
	{
		if ( stateNum != eCheck._NULL )
		{
			MUI_data.Switch( stateNum );
		}
		else
		{
			state = !state;
		}

		ChangeMaterial();

		if ( objectToCall != null )
		{
			if ( stateNum != eCheck._NULL )
				objectToCall.SendMessage( functionToCall, MUI_data.Get( stateNum ) );
			else
				objectToCall.SendMessage( functionToCall, state );
		}
	}

	public void Set( bool isChecked )
	{
		state = isChecked;
		ChangeMaterial();
	}
}
