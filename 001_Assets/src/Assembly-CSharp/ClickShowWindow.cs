/*
 * On click, shows every window in the array, last to first.
 */
using UnityEngine;

public class ClickShowWindow : MonoBehaviour
{
	public Window[] windows;
	
	void Click()
	{
		for(int i = windows.Length - 1; i >= 0;i-- )
		{
			windows[i].Show();
		}		
	}
}
