/*
 * In Awake, loads MUI_data when MUI_data.CanLoad() is true. Otherwise it initializes MUI_data and
 * sends functionToCall to objectToCall so initial values can be set.
 */
using UnityEngine;

public class MUI_Init : MonoBehaviour {

	[Tooltip("GameObject to call \nto initialize MUI_data \n(game checkboxes)")]
	public GameObject	objectToCall;
	[Tooltip("function to call \nto initialize MUI_data \n(game checkboxes)")]
	public string		functionToCall;

	// Use this for initialization
	void Awake () {
		if (MUI_data.CanLoad()) {
			MUI_data.Load();
		} else {
			MUI_data.Init();
			if (objectToCall) {
				objectToCall.SendMessage(functionToCall);
			}
		}
	}
}
