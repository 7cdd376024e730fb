/*
 * Blinks a mesh renderer that starts hidden. After each on phase of timeOn seconds it goes dark
 * for timeOff seconds. An on phase lights the renderer only if alwaysBlink is set or CanPulsate
 * allows it, so otherwise it stays dark but keeps the timing.
 */
using UnityEngine;

public class PulsateMapButton : MonoBehaviour {

    public bool  alwaysBlink;

    public float timeOn  = 0.2f;
    public float timeOff = 0.6f;

    Renderer _renderer;
    float time;

    void Awake()
    {
        _renderer = GetComponent<MeshRenderer>();
        _renderer.enabled = false;
        // Zero makes the first Update begin a cycle at once.
        time = 0;
    }

	// Update is called once per frame
	void Update ()
    {
        if (time > Time.time)
            return;

        if (_renderer.enabled)
        {
            _renderer.enabled = false;
            time = Time.time + timeOff;
        }
        else
        {
            time = Time.time + timeOn;
            if (alwaysBlink || CanPulsate())
                _renderer.enabled = true;
        }
	}

    /// <summary>
    /// True only when a fleet exists, the mission has no targets, and no dialogue is active.
    /// </summary>
    public static bool CanPulsate()
    {
        return 
            FleetMapSelection.HasAnyFleet() && 
            Mission.GetTargetsCount() < 1 && 
            !DialogueHolder.IsActive();
    }
}
