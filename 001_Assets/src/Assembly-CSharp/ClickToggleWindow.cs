/*
 * On click, flips each window in the array, hiding visible ones and showing hidden ones.
 */
using UnityEngine;

public class ClickToggleWindow : MonoBehaviour
{
	public Window[] windows;
	
	void Click()
	{
		for(int i = windows.Length - 1; i >= 0;i-- )
		{
			if (windows[i].IsVisible)
				windows[i].Hide();
			else
				windows[i].Show();
		}		
	}
}
