using UnityEngine;

internal class EditorOnlyObject : MonoBehaviour
{
    private void Awake()
    {
        // Removed during Awake, before the object can take part in play.
        Object.DestroyImmediate(base.gameObject);
    }
}
