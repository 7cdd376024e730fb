/*
 * Shows a pulsing hint only while the tutorial is at one step. Update polls every 0.1 seconds: an
 * open message box hides it, a step more than five past the given one destroys the object, the
 * matching step shows it, and any other step hides it. Visibility is switched by enabling
 * renderers and box and mesh colliders in the whole hierarchy. The hidden flag stops repeated Show
 * or Hide calls from redoing that work.
 */
using UnityEngine;

public class ShowWhenTutorial : MonoBehaviour
{
    public eTutorial step;
    public bool pulse = true;
    
    float time = 0;
    bool hidden = false;
    
    Vector3 scale;

    public void Start()
    {
        Hide();
        // One second in the past, so the first Update runs its check at once.
        time = Time.time - 1;
        
        scale = transform.localScale;
    }

    public void Update()
    {
        if(pulse == true && hidden == false)
        {
            // Scale swings between 0.8 and 1.2 of the original, one cycle about every 2.1 seconds
            // (2π/3).
            transform.localScale = scale * (1.0f + Mathf.Sin(Time.time * 3.0f) * 0.2f);
        }
        
        if(time > Time.time)
        {
            return;
        }
        
        time = Time.time + 0.1f;

        if(MessageBox.IsOpen() == true)
        {
            Hide();
            return;
        }
        
        // Example: for step 10 the object is destroyed once the tutorial step reaches 16.
        if(Tutorial.GetStep() > (int)step + 5)
        {
            Destroy(gameObject);
            return;
        }
        
        if(Tutorial.GetStep() == (int)step)
        {
            Show();
        }
        else
        {
            Hide();
        }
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
    /// Lets code that enables an item later switch it back off while this hint is hidden; while it
    /// is shown, nothing changes.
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
