/*
 * Each time the window is enabled, writes the quest log into its text mesh and then notifies that
 * object's components.
 */
using UnityEngine;

public class QuestLogWindow : MonoBehaviour 
{
    public TextMesh tm;

    void OnEnable()
    {
		QuestLog.Display(tm, false, true);
        tm.gameObject.SendMessage("TextChanged");
    }
}
