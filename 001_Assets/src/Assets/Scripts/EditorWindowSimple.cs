using UnityEngine;

public class EditorWindowSimple : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
