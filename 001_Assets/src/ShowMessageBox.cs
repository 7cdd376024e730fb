/*
 * On Click, shows a translated message box: the text key, or the current plane body's name plus
 * "_D" when plane is set.
 */
using UnityEngine;

public class ShowMessageBox : MonoBehaviour
{
	public string text = "";
	public string radioText = "";
	public bool plane = false;
	
	public void Click()
	{
		if(plane)
		{
			text = Trl.Get(PlayerShipsInBase.planeBody.myName+"_D");
			MessageBox.Show(text);
		}
		else
			MessageBox.Show(Trl.Get(text));
	}
}
