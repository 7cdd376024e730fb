using UnityEngine;

/** On the window that hides the HUD: tells whether it is open. */
public class HiddenUIWindow : MonoBehaviour {
    static HiddenUIWindow open;

    void OnEnable(){
        open = this;
    }

    void OnDisable(){
        if (open == this) open = null;
    }

    public static bool IsVisible(){
        return open != null;
    }
}
