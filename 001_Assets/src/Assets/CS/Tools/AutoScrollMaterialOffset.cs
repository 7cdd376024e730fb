/*
 * Scrolls the main texture of this renderer's material horizontally by speedX units per second.
 */
using UnityEngine;

public class AutoScrollMaterialOffset : MonoBehaviour
{
    public float speedX = 1;
    private Vector2 offset = Vector2.zero;
    private Renderer _renderer;

    void Awake()
    {
        // Reading the material gives this renderer its own material instance, so the scroll does
        // not affect others that share it.
        _renderer = this.GetComponent<Renderer>();
        offset = _renderer.material.GetTextureOffset("_MainTex");
    }

    void LateUpdate()
    {
        offset.x += Time.deltaTime * speedX;
        _renderer.material.SetTextureOffset("_MainTex", offset);
    }
}
