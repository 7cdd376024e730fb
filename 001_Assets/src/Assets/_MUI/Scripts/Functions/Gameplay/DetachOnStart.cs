/*
 * Unparents the object at Start and, if destroyTime is positive, destroys it after that many
 * seconds.
 */
using UnityEngine;

public class DetachOnStart : MonoBehaviour
{
    public float destroyTime = -1;

    public void Start()
    {
        transform.parent = null;

        if (destroyTime > 0)
            Destroy( gameObject, destroyTime );
    }
}
