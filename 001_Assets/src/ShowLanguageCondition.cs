using UnityEngine;
using System.Collections.Generic;

// Show game object if language condition is satisfied.
// If false and destroyIfNotShow is set, will destroy the script's gameObject object.
public class ShowLanguageCondition : MonoBehaviour
{	
    // If language is in the list look if inverse condition is true
    public string[] showForLanguage;
    /// <summary>
    /// When true, the object is shown only for languages not in the list, so an empty list then
    /// shows it for every language.
    /// </summary>
    public bool reverseShowCondition = false;
    public bool destroyIfNotShow = false;

    private bool currEnabled = true;
    List<Collider> disabledColliders = new List<Collider>();
    List<Renderer> disabledRenderers = new List<Renderer>();
	
	bool firstCheck = false;
	
	/// <summary>
	/// Frames left before LateUpdate re-checks the language; 1 means the next LateUpdate re-checks
	/// once.
	/// </summary>
	int delayedUpdate = 0;
	
    void Awake()
    {
        // Awake only matters for destroying, because with fromAwake set UpdateShow never touches
        // colliders or renderers.
        if(destroyIfNotShow == true)
        {
            UpdateShow(true, false);
        }
    }
    
    void OnEnable()
    {
        UpdateShow(false, true);
		
		// We need to check language again in LateUpdate, because Trl language in some games is not set until first LateUpdate
		delayedUpdate = 1;
    }
	
	// We need to check language again in LateUpdate, because Trl language in some games is not set until first LateUpdate
	void LateUpdate()
	{
		if(delayedUpdate > 0)
		{
			// We need to check language again in LateUpdate, because Trl language in some games is not set until first LateUpdate
			--delayedUpdate;
			if(delayedUpdate == 0)
			{
				UpdateShow(false, true);
			}
		}
	}
    
    void UpdateShow(bool fromAwake, bool fromOnEnable)
    {
        // Start from the result for an unlisted language; the first case-insensitive match flips
        // it.
        bool show = reverseShowCondition;

        for(int i = 0; i < showForLanguage.Length; ++i)
        {
            if(string.Equals(showForLanguage[i], Trl.GetLanguage(), System.StringComparison.OrdinalIgnoreCase) == true)
            {
                show = !reverseShowCondition;
                break;
            }
        }

        if(show == true)
        {
            if(fromAwake == false)
            {
                // Revert
                EnableCollidersAndRenderers(true, fromOnEnable);
            }
        }
        else
        {
            if(destroyIfNotShow == true)
            {
                Destroy(gameObject);
                return;
            }
            
            if(fromAwake == false)
            {
                EnableCollidersAndRenderers(false, fromOnEnable);
            }
        }
    }
    
    void EnableCollidersAndRenderers(bool enable, bool fromOnEnable)
    {
        // On enable, first restore whatever an earlier hide disabled, then skip the state check so
        // the hide is reapplied from scratch.
        if(fromOnEnable == true)
        {
            ResetDisabled();
        }
        
        // Already in requested state?
        if(enable == currEnabled && fromOnEnable == false)
        {
            return;
        }
        
        currEnabled = enable;
        
        if(enable == false)
        {
            disabledColliders.Clear();
            // GetComponentsInChildren also returns this object's own components, so they can be
            // listed twice; re-enabling twice gives the same result.
            foreach(Collider c in GetComponents<BoxCollider>())
            {
                c.enabled = false;
                disabledColliders.Add(c);
            }
            // Inactive children are included so they stay hidden if they are activated later.
            foreach(Collider c in GetComponentsInChildren<BoxCollider>(true))
            {
                c.enabled = false;
                disabledColliders.Add(c);
            }
            foreach(Collider c in GetComponents<MeshCollider>())
            {
                c.enabled = false;
                disabledColliders.Add(c);
            }
            foreach(Collider c in GetComponentsInChildren<MeshCollider>(true))
            {
                c.enabled = false;
                disabledColliders.Add(c);
            }
                
            disabledRenderers.Clear();
            foreach(Renderer r in GetComponents<Renderer>())
            {
                r.enabled = false;
                disabledRenderers.Add(r);
            }
            foreach(Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = false;
                disabledRenderers.Add(r);
            }
        }
        else
        {
            ResetDisabled();
        }
    }
    
    void ResetDisabled()
    {
        for(int i = 0; i < disabledColliders.Count; ++i)
        {
            // Listed components may have been destroyed since; Unity's null check skips them.
            if(disabledColliders[i])
            {
                disabledColliders[i].enabled = true;
            }
        }
        disabledColliders.Clear();
        
        for(int i = 0; i < disabledRenderers.Count; ++i)
        {
            if(disabledRenderers[i])
            {
                disabledRenderers[i].enabled = true;
            }
        }
        disabledRenderers.Clear();
    }
}
