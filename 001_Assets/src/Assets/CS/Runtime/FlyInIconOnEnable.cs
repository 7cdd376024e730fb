/*
 * Animates an icon from its authored local pose toward the origin at unit scale each time it is
 * enabled, then hides it and plays a sound once when it arrives.
 */
using UnityEngine;

public class FlyInIconOnEnable : MonoBehaviour
{
    private Vector3 startPosition;
    private Vector3 startScale;

    private MeshRenderer _renderer;

    /// <summary>
    /// The pose is captured once, so every later enable restarts the animation from the same place.
    /// </summary>
    private void Awake()
    {
        startPosition = transform.localPosition;
        startScale = transform.localScale;
        _renderer = this.GetComponent<MeshRenderer>();
    }

    private void OnEnable()
    {
        transform.localPosition = startPosition;
        transform.localScale = startScale;
        _renderer.enabled = true;
    }

    private void Update()
    {
        if (_renderer.enabled == false)
            return;

        // Each frame covers a fraction deltaTime * 8 of the remaining distance, about 13% at 60
        // fps, which gives an easing curve that depends on frame rate.
        transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, Time.deltaTime * 8);
        transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(1, 1, 1), Time.deltaTime * 8);

        // Only the position is tested, and the scale may still be slightly off when the animation
        // ends.
        if (transform.localPosition.magnitude > 0.1)
            return;

        // Disabling the renderer stops later Updates early, so the sound plays only once per
        // enable.
        _renderer.enabled = false;
        DialogueHolder.PlaySound();
    }
}
