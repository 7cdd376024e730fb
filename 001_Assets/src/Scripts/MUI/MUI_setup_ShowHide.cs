using UnityEngine;

//sets up visibility state for menu objects at start
//use it to create many variants of a single object
public class MUI_setup_ShowHide : MonoBehaviour
{
	public GameObject[] objectToShow;
	public GameObject[] objectToHide;

	/// <summary>
	/// Set by MUISetupHideAll; if that call comes before Start, Start keeps the shown objects
	/// hidden.
	/// </summary>
	bool hideAllCall = false;

	// Use this for initialization
	void Start()
	{
		for (int i = 0; i < objectToShow.Length; i++)
		{
			objectToShow[i].SetActive(!hideAllCall);
		}

		for (int i = 0; i < objectToHide.Length; i++)
		{
			objectToHide[i].SetActive(false);
		}
	}

	/// <summary>
	/// Shows or hides objectToShow; objectToHide always stays inactive.
	/// </summary>
	void MUISetupHideAll(bool hide)
	{
		hideAllCall = hide;
		for (int i = 0; i < objectToShow.Length; i++)
		{
			objectToShow[i].SetActive(!hide);
		}

		for (int i = 0; i < objectToHide.Length; i++)
		{
			objectToHide[i].SetActive(false);
		}
	}
}
