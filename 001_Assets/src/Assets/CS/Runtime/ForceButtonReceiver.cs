/*
 * At start, sends Click to this object's scripts when the static ForceButton.id equals myID.
 */
using UnityEngine;

public class ForceButtonReceiver : MonoBehaviour 
{
    public ForceButton.eButtonID myID;

	void Start() 
    {
        // A none id never triggers Click, even when myID is also none.
        if(ForceButton.id == ForceButton.eButtonID.none)
            return;

        if(ForceButton.id == myID)
            SendMessage("Click");
    }
}
