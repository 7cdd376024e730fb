/*
 * A click opens the assigned WindowHelper overlay.
 */
using UnityEngine;

public class WindowHelperButton : MonoBehaviour
{
	[SerializeField] protected WindowHelper target;

	internal void Click()
	{
		target.Show();
	}
}
