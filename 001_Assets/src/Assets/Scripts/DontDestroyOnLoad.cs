using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    private void Start()
    {
        // Survives later scene loads only once Start has run.
        Object.DontDestroyOnLoad(base.gameObject);
    }
}
