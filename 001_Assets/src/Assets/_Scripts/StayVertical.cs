using UnityEngine;

/**
 * Komponent ten utrzymuje obiekt w pionie mimo pochylenia rodzica.
 * Przy starcie ustawia własny obrót wokół osi X na przeciwny do obrotu rodzica wokół tej osi.
 */

public class StayVertical : MonoBehaviour {
    void Start() {
        Vector3 local = transform.localEulerAngles;
        // This runs once at Start, so later pitch changes of the parent are not countered. Only
        // the parent's own local X angle is read.
        local.x = -transform.parent.localEulerAngles.x;
        transform.localEulerAngles = local;
    }
}
