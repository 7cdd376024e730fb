/*
 * On Click, sends the named message to the target, passing this GameObject's name.
 */
using UnityEngine;

public class MUI_click_CallFunction_SelfName : MonoBehaviour
{
	public GameObject objectToCall;
	public string functionToCall;

	void Click()
	{
		if ( objectToCall )
			objectToCall.SendMessage( functionToCall, gameObject.name );
	}
}
