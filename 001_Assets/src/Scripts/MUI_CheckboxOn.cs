/*
 * Shows a MUI_data flag by material, "on" when the flag differs from invert, and on Click only
 * moves the flag to the "on" side. Example: invert false, flag false switches to true; flag true
 * stays true.
 */
using UnityEngine;

public class MUI_CheckboxOn : MonoBehaviour
{
	public eCheck stateNum;
	public bool invert;

	public GameObject objectToCall;
	public string functionToCall;

	public Material materialOff;

	Material materialOn;
	Renderer r;

	void Awake()
	{
		r = GetComponent<Renderer>();
	}

	void OnEnable()
	{
		// The first OnEnable comes before Start has captured materialOn, so it skips repainting.
		if ( materialOn )
			ChangeMaterial();
	}

	void Start()
	{
		materialOn = r.material;
		ChangeMaterial();
	}

	void ChangeMaterial()
	{
		if ( MUI_data.Get( stateNum ) != invert )
			r.material = materialOn;
		else
			r.material = materialOff;

		MUI_ClippedScroll mClip = gameObject.GetComponentInParent<MUI_ClippedScroll>();
		if ( mClip != null )
		{
			mClip.ContentsChanged();
		}
	}

	void Click()
	{
		if ( MUI_data.Get( stateNum ) == invert )
			MUI_data.Switch( stateNum );

		ChangeMaterial();

		if ( objectToCall )
			objectToCall.SendMessage( functionToCall, MUI_data.Get( stateNum ) );
	}
}
