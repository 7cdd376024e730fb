/*
 * On Click, sends the named message with a string argument to the target; the public setters let
 * code change target, function name and argument beforehand.
 */
using UnityEngine;

public class MUI_click_CallFunction_String : MonoBehaviour
{
	public GameObject objectToCall;
	public string functionToCall;
	public string param = "";

	public void SetObjectToCall( GameObject obj )
	{
		objectToCall = obj;
	}

	public void SetFunctionToCall( string fun )
	{
		functionToCall = fun;
	}

	public void SetParam( string val )
	{
		param = val;
	}

	void Click()
	{
		if ( objectToCall )
			objectToCall.SendMessage( functionToCall, param );
	}
}
