/*
 * Reports being in the hangar while the most recently awakened instance of this component still
 * exists.
 */
using UnityEngine;

public class IsDocked : MonoBehaviour
{
    private static IsDocked instance;

    private void Awake()
    {
        instance = this;
    }

    public static bool InHangar()
    {
        return instance != null;
    }
}
