/*
 * Removes its GameObject at Awake unless the project is running in testing mode.
 */
using UnityEngine;

namespace LevelEditor
{
    public class LevelEditorTestingOnlyObject : MonoBehaviour
    {
        void Awake()
        {
            if (!Project.IsTesting)
            {
                DestroyImmediate(gameObject);
            }
        }
    }
}
