/*
 * Shows a hint while the tutorial step matches any entry of steps, and destroys the object once
 * the step passes deleteStep. Checks run every 0.2 seconds, and any active object in
 * hideIfObjectActive hides the hint before steps are compared. An empty steps array keeps it
 * hidden. Pulsing can use unscaled time, so it keeps moving when Time.timeScale is zero. The check
 * interval always uses scaled time, so checks pause at zero time scale.
 */
using UnityEngine;

public class ShowWhenTutorials : MonoBehaviour
{
    public eTutorial[] steps;
    public eTutorial deleteStep;
    public bool pulse = false;
	public bool useUnscaledTime = false;
    public GameObject[] hideIfObjectActive;
    
    float time = 0;
    bool hidden = false;
    
    Vector3 scale;

	public void Awake()
    {
    }
    
    public void Start()
    {
        Hide();
        // One second in the past, so the first Update checks at once.
        time = Time.time - 1;
        
        scale = transform.localScale;
    }

    public void Update()
    {
        if(pulse == true && hidden == false)
        {
			float t = useUnscaledTime == false ? Time.time : Time.unscaledTime;
			
            transform.localScale = scale * (1.0f + Mathf.Sin(t * 3.0f) * 0.2f);
        }
        
        if(time > Time.time)
        {
            return;
        }
        
        time = Time.time + 0.2f;
        
        // Destroys only when the step is strictly greater than deleteStep; at deleteStep itself
        // the hint is still checked.
        if(Tutorial.GetStep() > (int)deleteStep)
        {
            Destroy(gameObject);
            return;
        }
        
        // The first active blocker hides the hint; null and inactive entries are ignored.
        if(hideIfObjectActive != null && hideIfObjectActive.Length > 0)
        {
            foreach(GameObject go in hideIfObjectActive)
            {
                if(go != null && go.activeSelf == true)
                {
                    Hide();
                    return;
                }
            }
        }
        
        // Shows on the first matching step; falling through means no step matched.
        foreach(eTutorial step in steps)
        {
            if(Tutorial.GetStep() == (int)step)
            {
                Show();
                return;
            }
        }
        
        Hide();
    }

    void Hide()
    {
        if(hidden == true)
        {
            return;
        }

        hidden = true;
        SetVisible(false);
    }

    void Show()
    {
        if(hidden == false)
        {
            return;
        }

        hidden = false;
        SetVisible(true);
    }

    /// <summary>
    /// Switches all renderers, box colliders and mesh colliders on this object and below, inactive
    /// ones included; other collider types are untouched.
    /// </summary>
    void SetVisible(bool b)
    {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
        if(renderers != null)
        {
            for(int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].enabled = b;
            }
        }
        
        BoxCollider[] boxColliders = gameObject.GetComponentsInChildren<BoxCollider>(true);
        if(boxColliders != null)
        {
            for(int i = 0; i < boxColliders.Length; ++i)
            {
                boxColliders[i].enabled = b;
            }
        }
        
        MeshCollider[] meshColliders = gameObject.GetComponentsInChildren<MeshCollider>(true);
        if(meshColliders != null)
        {
            for(int i = 0; i < meshColliders.Length; ++i)
            {
                meshColliders[i].enabled = b;
            }
        }
    }

    /// <summary>
    /// Keeps an item that other code enables later switched off while this hint is hidden.
    /// </summary>
    public void UpdateVisibleItem(Renderer r)
    {
        if(hidden == true)
        {
            r.enabled = false;
        }
    }

    public void UpdateVisibleItem(Collider c)
    {
        if(hidden == true)
        {
            c.enabled = false;
        }
    }
}
