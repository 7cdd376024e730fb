/*
 * Places this object at the plane camera's position multiplied by mul on every LateUpdate, and
 * leaves it where it is while there is no camera.
 */
using UnityEngine;

public class MoveSky : MonoBehaviour {
  public float mul = 1;
  
  
  public void
  LateUpdate()
  {
    Transform tCam = null;
    
      if (PlaneCamera.t != null)
      {
          tCam = PlaneCamera.t;
      }
      
      if (tCam != null  &&  transform != null)
      {
          transform.position = tCam.position * mul;
      }
  }
}
