using UnityEngine;

/// <summary>
/// Hides attached Renderer on Awake.
/// </summary>
public class DisableRendererOnAwake : MonoBehaviour
{
    private void Awake()
    {
        // Requires a Renderer on the same GameObject.
        GetComponent<Renderer>().enabled = false;
    }
}
