/*
 * Passes press, release and click messages on a scroll bar to the nearest MUI_ClippedScroll found
 * in its parents at Awake. MUI_Input sends these messages with SendMessage.
 */
using UnityEngine;

public class MUI_ClippedScroll_Bar : MonoBehaviour
{
	protected MUI_ClippedScroll scroller;

	public void Awake()
	{
		scroller = gameObject.GetComponentInParent<MUI_ClippedScroll>();
	}

	public void Down()
	{
		if (scroller)
		{
			scroller.OnScrollBarDown(this, down: true);
		}
	}

	public void Up()
	{
		if (scroller)
		{
			scroller.OnScrollBarDown(this, down: false);
		}
	}

	/// <summary>
	/// A click reports down: false, the same as a release.
	/// </summary>
	public void Click()
	{
		if (scroller)
		{
			scroller.OnScrollBarDown(this, down: false);
		}
	}
}
