using UnityEngine;

public class PauseManager : MonoBehaviour 
{
	public GameObject devPauseButton;

    private static float myTimeScale = 1.0f;

    private void Awake()
    {
		if (devPauseButton != null)
		{
			// In the editor, or with no tester logged in, the dev pause button is removed.
			if ( Platform.editor || !TestingHelper.IsTesterAccountLoggedIn() )
			{
				GameObject.Destroy(devPauseButton);
			}
		}
    }
	
    public static void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
		myTimeScale = scale;	// сохраняем в свою переменную на случай, когда Time.timeScale лажает

        // эта фигня регулирует отрисовку тел в физике, иначе аниматоры тормозят или жрут процессор в паузе
        if (Time.timeScale > 0)
        {
            if (Physics.autoSyncTransforms)
            {
                Physics.autoSyncTransforms = false;
            }
        }
        else
        {
            if (!Physics.autoSyncTransforms)
            {
                Physics.autoSyncTransforms = true;
            }
        }
    }
	
    void Pause() { SetTimeScale(0); }
    void UnPause() { SetTimeScale(1); }
    void DevPauseUnPause()
    {
        // Any positive scale pauses, and resuming always sets 1, so a slow-motion scale is not
        // restored.
        if (Time.timeScale > 0) Pause(); else UnPause(); 
    }
	
	void Update()
	{
	}
}
