/*
 * Blinks a landing-way light in the weather's landing colour. It is hidden 0.3 s of every 2 s, and
 * its phase shifts one second per 450 units of local z.
 */
using UnityEngine;

public class DockingLight : MonoBehaviour
{
    float offset;
    Renderer _renderer;

    void Start()
    {
        offset = transform.localPosition.z / 450.0f;
        _renderer = GetComponent<Renderer>();
        _renderer.material.SetColor("_Color", Weather.instance.landingWayColor);
    }

    void Update()
    {
        _renderer.enabled = ((Time.time + offset) % 2.0f) > 0.3f;
    }
}
