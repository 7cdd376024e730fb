/*
 * Shows its state by swapping the renderer's shared material: the one it starts with stands for
 * checked, materialOff for unchecked (none keeps the first). Setting isChecked only redraws; Click
 * also sends the state.
 */
using UnityEngine;

// Checkbox of the menus: a click toggles it and sends functionToCall(isChecked) to objectToCall.
public class CloudSave_Checkbox : MonoBehaviour
{
	public GameObject objectToCall;
	public string functionToCall;

	public Material materialOff;

	[SerializeField]
	bool state;

	Material materialOn;
	Renderer r;

	public bool isChecked
	{
		get { return state; }
		set
		{
			state = value;
			ChangeMaterial();
		}
	}

	void Awake()
	{
		ChangeMaterial();
	}

	void ChangeMaterial()
	{
		if ( !r )
		{
			r = GetComponent<Renderer>();
			if ( !r )
				return;
			materialOn = r.sharedMaterial;
		}

		r.sharedMaterial = state || materialOff == null ? materialOn : materialOff;
	}

	void Click()
	{
		isChecked = !state;

		if ( objectToCall != null && !string.IsNullOrEmpty( functionToCall ) )
			objectToCall.SendMessage( functionToCall, state );
	}
}
