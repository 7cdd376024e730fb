/*
 * On Awake, gives the object a random yaw and centres it over the world origin at its current
 * height.
 */
using UnityEngine;

public class Cirrus : MonoBehaviour
{

    public void Awake()
    {
        Vector3 a = transform.localEulerAngles;
        a.y = Random.Range(0f, 360f);
        transform.localEulerAngles = a;
        transform.position = new Vector3(0, transform.position.y, 0);
    }
}
