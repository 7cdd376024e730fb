/*
 * On Click, sends the named message with the stored integer to the target, skipping when target or
 * name is empty; Down does nothing, and MUI_Set messages change target, function and argument.
 */
using UnityEngine;

public class MUI_click_CallFunction_Int_OpenUrl : MonoBehaviour
{
	public GameObject objectToCall;
	public string functionToCall;
	public int param;

	void Down()
	{
	}

	void Click()
	{
		Call();
	}

	void Call()
	{
		if ( objectToCall && functionToCall != "" )
			objectToCall.SendMessage( functionToCall, param );
	}


	void MUI_SetGameObject( GameObject go )
	{
		this.objectToCall = go;
	}

	void MUI_SetFunction( string fun )
	{
		this.functionToCall = fun;
	}

	void MUI_SetParam( int p )
	{
		this.param = p;
	}
}
