/*
 * Counts enabled instances; Active stays true while at least one is enabled.
 */
using UnityEngine;

public class MUI_Scroll_Lock : MonoBehaviour {

	public static bool	Active { get { return activeCnt > 0; } }
	private	static int	activeCnt = 0;

	void OnEnable() {
		activeCnt++;
	}
	void OnDisable() {
		activeCnt--;
	}
}
