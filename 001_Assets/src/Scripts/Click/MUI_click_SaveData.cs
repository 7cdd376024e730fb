/*
 * Calls MUI_data.Save when the object receives a Click message.
 */
using UnityEngine;

public class MUI_click_SaveData : MonoBehaviour
{
	void Click()
	{
		MUI_data.Save();
	}
}
