/*
 * Quits the application when the object receives a Click message.
 */
using UnityEngine;

public class MUI_click_ApplicationQuit : MonoBehaviour
{
	void Click()
	{
		Application.Quit();
	}
}
