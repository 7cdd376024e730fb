/*
 * On Click, sends the named message with a Unity object argument to the target; the Set methods,
 * reachable by message, replace target, function name and argument.
 */
using System;
using UnityEngine;

public class MUI_click_CallFunction_Object : MonoBehaviour
{
	public GameObject objectToCall;
	public string functionToCall;
	public UnityEngine.Object param;

	void SetObjectToCall( GameObject obj )
	{
		objectToCall = obj;
	}

	void SetFunctionToCall( string fun )
	{
		functionToCall = fun;
	}

	void SetParam( UnityEngine.Object val )
	{
		param = val;
	}

	void Click()
	{
		if ( objectToCall )
			objectToCall.SendMessage( functionToCall, param );
	}
}
