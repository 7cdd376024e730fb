/*
 * On Click, sends a parameterless message to the target, or logs an error when none is set; Down
 * does nothing.
 */
using UnityEngine;

public class MUI_click_CallFunction_OpenUrl : MonoBehaviour
{
	public GameObject objectToCall;
	public string functionToCall;

	void Down()
	{
	}

	void Click()
	{
		Call();
	}

	void Call()
	{
		if ( objectToCall )
			objectToCall.SendMessage( functionToCall );
		else
			Debug.LogError( gameObject.name + " - MUI:  no object to call" );
	}
}
