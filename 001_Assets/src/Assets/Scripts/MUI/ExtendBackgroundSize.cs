/*
 * Stretches this background object downward until its renderer covers the renderers of
 * includeObjects, plus margin. Measuring waits for Start and for the object to be active; until
 * then, LateUpdate keeps retrying through the calculate flag. Each measurement first restores the
 * position and scale captured in Awake, so repeated calls do not stack. The object then grows in y
 * scale and shifts down by half the growth, and "Calculate" is sent to other components on the
 * same object.
 */
using UnityEngine;


public class ExtendBackgroundSize : MonoBehaviour {
    public float margin = 0.2f;
    public GameObject[] includeObjects;

    private bool started;
    private bool calculate;
    private Vector3 posOrg;
    private Vector3 scaleOrg;
    

	void Awake () {
        posOrg = transform.localPosition;
        scaleOrg = transform.localScale;
    }

	void Start () {
        started = true;
        calculate = true;
	}

    void LateUpdate() {
        if (calculate) {
            CalculateSize();
        }
    }

    /// <summary>
    /// Recursively widens bounds axis by axis with each enabled renderer of go and its active
    /// children.
    /// </summary>
    public void CalculateMaxBounds(GameObject go, ref Bounds bounds) {
        // Apply bounds for this object
        var r = go.GetComponent<Renderer>();
        if (r != null && r.enabled) {
            Bounds bs = r.bounds;
            
            if (bs.min.x < bounds.min.x) {
                var minBounds = bounds.min;
                minBounds.x = bs.min.x;
                bounds.min = minBounds;
            }
            
            if (bs.max.x > bounds.max.x) {
                var maxBounds = bounds.max;
                maxBounds.x = bs.max.x;
                bounds.max = maxBounds;
            }
            
            if (bs.min.y < bounds.min.y) {
                var minBounds = bounds.min;
                minBounds.y = bs.min.y;
                bounds.min = minBounds;
            }
            
            if (bs.max.y > bounds.max.y) {
                var maxBounds = bounds.max;
                maxBounds.y = bs.max.y;
                bounds.max = maxBounds;
            }
            
            if (bs.min.z < bounds.min.z) {
                var minBounds = bounds.min;
                minBounds.z = bs.min.z;
                bounds.min = minBounds;
            }
            
            if (bs.max.z > bounds.max.z) {
                var maxBounds = bounds.max;
                maxBounds.z = bs.max.z;
                bounds.max = maxBounds;
            }
        }

        // Apply bounds to the childs
        if (go.transform.childCount > 0) {
            for (int i = 0; i < go.transform.childCount; i++) {
                // Skips this background itself when it is nested under an included object, so it
                // never measures itself.
                if (go.transform.GetChild(i).gameObject != gameObject) {
                    if (go.transform.GetChild(i).gameObject.activeSelf) { // Only enabled objects
                        CalculateMaxBounds(go.transform.GetChild(i).gameObject, ref bounds);
                    }
                }
            }
        }
    }

    public void CalculateSize() {
        // Deferred calls set calculate, so LateUpdate retries once the object has started and is
        // active.
        if (!started || !gameObject.activeInHierarchy) {
            calculate = true;
            return;
        }
        calculate = false;

        // Restoring the original transform makes backBounds reflect the unstretched size.
        transform.localPosition = posOrg;
        transform.localScale = scaleOrg;

        Bounds backBounds = GetComponent<Renderer>().bounds;
        
        // A negative size makes min start at +500000 and max at −500000, so the first real
        // renderer replaces both.
        Bounds includedBounds = new Bounds(Vector3.zero, new Vector3(-1000000, -1000000, -1000000));
        for (int i = 0; i < includeObjects.Length; i++) {
            CalculateMaxBounds(includeObjects[i], ref includedBounds);
        }
        
        // Only the bottom edge is checked. Example: background min y −1, margin 0.2, content min y
        // −1.5 gives an extend of 0.7 / MUI_data.scale.
        if (includedBounds.min.y >= backBounds.min.y + margin) {
            // Is not needed to extend the size, theres no bounds outside the background
            return;
        }



        float extend = ((backBounds.min.y + margin) - includedBounds.min.y) / MUI_data.scale;

        Vector3 scale = transform.localScale;
        Vector3 pos = transform.localPosition;

        scale.y += extend;
        // Shifting by half the added scale keeps the top edge in place for a mesh centered on its
        // pivot.
        pos.y -= extend / 2f;

        transform.localScale = scale;
        transform.localPosition = pos;

        // DontRequireReceiver lets this run even when no component on the object handles
        // "Calculate".
        gameObject.SendMessage("Calculate", null, SendMessageOptions.DontRequireReceiver);
    }
}
