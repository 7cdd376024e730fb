/*
 * Loads the named scene on Click unless the name is empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MUI_click_LoadScene : MonoBehaviour
{
	public string sceneName = "";

	void Click()
	{
		if ( sceneName != "" )
			SceneManager.LoadScene( sceneName );
	}
}
