/*
 * Invokes the serialized UnityEvent's listeners whenever a Click message arrives.
 */
using UnityEngine;
using UnityEngine.Events;

public class MUI_click_Action : MonoBehaviour
{
	[SerializeField]
	private UnityEvent onClick;

	void Click()
	{
		onClick.Invoke();
	}
}
