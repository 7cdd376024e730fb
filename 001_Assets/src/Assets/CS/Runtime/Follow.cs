/*
 * Copies the target's world position onto this object every frame, but not its rotation.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        transform.position = target.position;
    }
}
