/*
 * Shows the dock button only while no enemy is alive and docking permission holds. The check first
 * runs 4 seconds after Awake and then repeats every 1.37 seconds. The static DockNow hook forwards
 * a Click to the scene-loading button a single time.
 */
using UnityEngine;

public class DockToBase_Button : MonoBehaviour
{
    public GameObject button;

    public GameObject loadSceneButton;

    private bool loading;

    private float time;

    private static DockToBase_Button instance;

    private void Awake()
    {
        button.SetActive(false);
        loading = false;
        time = Time.time + 4f;
        instance = this;
    }

    private void Update()
    {
        if (!(time > Time.time))
        {
            time = Time.time + 1.37f;
            if (Mission.IsAnyEnemyAlive() || !DockingPermission.CanDock())
            {
                button.SetActive(value: false);
            }
            else
            {
                button.SetActive(value: true);
            }
        }
    }

    public static void DockNow()
    {
        if (instance != null)
        {
            instance.SendMessage("DockToBase");
        }
    }

    public void DockToBase()
    {
        if (!loading)
        {
            // Setting the loading flag first makes any later dock request a no-op, so Click is
            // sent once at most.
            loading = true;
            loadSceneButton.SendMessage("Click");
        }
    }

    public static bool CanDock()
    {
        return instance.button.activeSelf;
    }
}
