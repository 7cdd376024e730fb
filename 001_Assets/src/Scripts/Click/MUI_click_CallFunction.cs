/*
 * On Click, sends a parameterless message to the configured object, or logs an error when none is
 * set.
 */
using UnityEngine;

public class MUI_click_CallFunction : MonoBehaviour
{
	public GameObject objectToCall;
	public string functionToCall;

	void Click()
	{
		if ( objectToCall )
			objectToCall.SendMessage( functionToCall );
		else
			Debug.LogError( gameObject.name + " - MUI:  no object to call" );
	}
}
