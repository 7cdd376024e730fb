using UnityEngine;

/** Spins an object about rotateAxis, rotateSpeed degrees per second. */
public class RotateObject : MonoBehaviour
{
  public Vector3 rotateAxis = Vector3.up;
  public float rotateSpeed;

  void Update ()
  {
    // Scaling by Time.deltaTime keeps the spin rate independent of frame rate.
    transform.Rotate (rotateAxis * rotateSpeed * Time.deltaTime);
  }
}
