using UnityEngine;

/// <summary>
/// Inspector toggle that, once ticked, sets Time.timeScale back to 1, logs it and clears itself; it
/// also runs in edit mode.
/// </summary>
[ExecuteInEditMode]
public class RefreshTimeScale : MonoBehaviour {

    public bool refreshNow;

    void Update()
    {
        if (!refreshNow)
            return;
        refreshNow = false;

        Time.timeScale = 1;
        Debug.Log("Time.timeScale=1f");
    }
}
