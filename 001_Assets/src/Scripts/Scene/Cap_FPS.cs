/*
 * Sets the target frame rate at start: 30 when simple_camera is checked, otherwise 60.
 */
using UnityEngine;

public class Cap_FPS : MonoBehaviour {

	// Use this for initialization
	void Start () {
        CapFPS();
	}
	
    private void CapFPS()
    {
        if(MUI_data.Get(eCheck.simple_camera))
            Application.targetFrameRate = 30;
        else
            Application.targetFrameRate = 60;
    }
}
