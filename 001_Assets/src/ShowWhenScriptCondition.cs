/*
 * Shows or hides content depending on a condition answered by another object through SendMessage.
 * The request is a ShowWhenScriptConditionResult carrying callbackParam, and the receiver writes
 * the answer into ret. UpdateShow runs from Awake (only with destroyIfNotShow, where it can only
 * destroy), from OnEnable, about every 0.2 seconds from Update, and on screenshot preparation.
 * Hiding either deactivates target, or disables colliders and renderers on this object and its
 * children. The disabled ones are recorded in lists so that ResetDisabled re-enables exactly
 * those.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Request object for the callback: param is the input and ret is the answer; ret stays false if no
/// receiver sets it.
/// </summary>
public class ShowWhenScriptConditionResult
{
	public bool ret = false;
	public string param = "";
}

// Show game object if certain condition is satisfied.
// If false and destroyIfNotShow is set, will destroy the script's gameObject object.
public class ShowWhenScriptCondition : MonoBehaviour
{	
	// Object and function called when checking the condition.
	public GameObject callbackObject = null;
	public string callbackFunction = "";
	public string callbackParam = "";
	
	protected float lastCheckTime = 0;
	public float checkDelaySec = 0;
	
    public bool destroyIfNotShow = false;
    protected bool currEnabled = true;
	
    protected List<Collider> disabledColliders = new List<Collider>();
    protected List<Renderer> disabledRenderers = new List<Renderer>();
	
	public GameObject target = null;
	
    void Awake()
    {
        if(destroyIfNotShow == true)
        {
            UpdateShow(true, false);
        }
    }
    
    void OnEnable()
    {
        UpdateShow(false, true);
    }
	
	void Start()
	{
		// Pushes the first timed check forward: with checkDelaySec 1 and Start at time 5,
		// lastCheckTime is 6, so Update first rechecks after time 6.2.
		lastCheckTime = Time.time + checkDelaySec;
	}
	
	void Update()
	{
		// Rechecks only when more than 0.2 seconds have passed since the last check, not every
		// frame.
		if(Time.time - lastCheckTime > 0.2f)
		{
			lastCheckTime = Time.time;
			
			UpdateShow(false, false);
		}
	}
	
	protected bool IsVisibleCondition()
	{
		// With no callback object the condition counts as false, so the content is hidden or
		// destroyed.
		if(callbackObject == null)
		{
			return false;
		}
		
		ShowWhenScriptConditionResult res = new ShowWhenScriptConditionResult();
		res.param = callbackParam;
		
		// DontRequireReceiver means a missing method raises no error and res.ret keeps its default
		// false.
		callbackObject.SendMessage(callbackFunction, res, SendMessageOptions.DontRequireReceiver);
		
		return res.ret;
	}
	
	// Call to test the condition
	protected void UpdateShowCondition()
	{
		// Lets subclasses force an immediate recheck outside the 0.2 second polling.
		UpdateShow(false, false);
	}
	
    /// <summary>
    /// fromAwake allows only the destroy branch; showing and hiding are left to the OnEnable call.
    /// fromOnEnable makes EnableCollidersAndRenderers restore and reapply even if currEnabled
    /// already matches.
    /// </summary>
    protected void UpdateShow(bool fromAwake, bool fromOnEnable)
    {
        if(IsVisibleCondition() == true)
        {
            if(fromAwake == false)
            {
                // Revert
                
                if(target != null)
                {
                    target.SetActive(true);
                }
                else
                {
                    EnableCollidersAndRenderers(true, fromOnEnable);
                }
            }
        }
        else
        {
            if(destroyIfNotShow == true)
            {
                if(target != null)
                {
                    Destroy(target);
                    // With a target, only the target is destroyed, and this component is disabled
                    // so Update stops polling; the holder object stays.
                    enabled = false;
                }
                else
                {
                    Destroy(gameObject);
                }
                return;
            }
            
            if(fromAwake == false)
            {
                if(target != null)
                {
                    target.SetActive(false);
                }
                else
                {
                    EnableCollidersAndRenderers(false, fromOnEnable);
                }
            }
        }
    }
    
	// Check for component ShowWhenScriptCondition in object and upwards.
	protected bool HaveConditionComponentInObjectAndUpwards(GameObject go)
	{
		// Walks from go up through its parents and stops before reaching this object, so the
		// component on this object itself does not count. A child under a nested condition returns
		// true and is left to that nested component.
		while(go != null && go != gameObject)
		{
			if(go.GetComponent<ShowWhenScriptCondition>() != null)
			{
				return true;
			}
			
			if(go.transform.parent != null)
			{
				go = go.transform.parent.gameObject;
			}
			else
			{
				break;
			}
		}
		
		return false;
	}
	
    protected void EnableCollidersAndRenderers(bool enable, bool fromOnEnable)
    {
        // On OnEnable the previously disabled set is restored first, so the choice is reapplied
        // from a clean state rather than from state kept while inactive.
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
            // The lists are rebuilt on each hide, so they hold exactly what this call switched
            // off.
            disabledColliders.Clear();
            foreach(Collider c in GetComponents<Collider>())
            {
                c.enabled = false;
                disabledColliders.Add(c);
            }
            // Passing true includes inactive children; the results also include this object's own
            // components.
            foreach(Collider c in GetComponentsInChildren<Collider>(true))
            {
				// Do not disable colliders on objects with condition
				if(HaveConditionComponentInObjectAndUpwards(c.gameObject) == false)
				{
					c.enabled = false;
					disabledColliders.Add(c);
				}
            }
                
            disabledRenderers.Clear();
            foreach(Renderer r in GetComponents<Renderer>())
            {
                r.enabled = false;
                disabledRenderers.Add(r);
            }
            foreach(Renderer r in GetComponentsInChildren<Renderer>(true))
            {
				// Do not disable renderers on objects with condition
				if(HaveConditionComponentInObjectAndUpwards(r.gameObject) == false)
				{
					r.enabled = false;
					disabledRenderers.Add(r);
				}
            }
        }
        else
        {
            ResetDisabled();
        }
    }
    
    protected void ResetDisabled()
    {
        for(int i = 0; i < disabledColliders.Count; ++i)
        {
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
				// Renderers whose MUI_setup_Anchor has hideOnStart stay off when the rest are
				// restored.
				MUI_setup_Anchor a = disabledRenderers[i].gameObject.GetComponent<MUI_setup_Anchor>();
				if(a != null && a.hideOnStart == true)
				{
					continue;
				}
				
                disabledRenderers[i].enabled = true;
            }
        }
        disabledRenderers.Clear();
    }
    
    /// <summary>
    /// Rechecks the condition at once when a screenshot is prepared, without waiting for the next
    /// poll.
    /// </summary>
    protected void OnPrepareScreenshot()
    {
        UpdateShow(false, false);
    }
}
