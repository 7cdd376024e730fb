/*
 * Renders the reflection probe once, nine frames after start; it first lifts the probe 300 units
 * when the location has terrain.
 */
using System.Collections;
using UnityEngine;

public class UpdateReflectionProbe : MonoBehaviour {
    private ReflectionProbe probe;
    
    
    private IEnumerator Start() {
        probe = GetComponent<ReflectionProbe>();
        for (int i = 0; i < 9; ++i) {
            yield return null;
        }

        
        if (Location.HasTerrain()) {
            transform.position += Vector3.up * 300f;            
        }
        
        Debug.Log("RenderReflectionProbe");
        probe.RenderProbe();
    }
}
