/*
 * A button records its configured ID in the static id so a ForceButtonReceiver can respond to it
 * later.
 */
using UnityEngine;

public class ForceButton : MonoBehaviour
{
    public enum eButtonID
    {
        none = 0,
        moreCampaigns = 1
    }

    /// <summary>
    /// This value is shared by all instances and is never reset here, so it stays set after use.
    /// </summary>
    public static eButtonID id;
    public eButtonID forceButton;

    void Click()
    {
        id = forceButton;
    }
}
