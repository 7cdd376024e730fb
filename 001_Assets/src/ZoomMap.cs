/*
 * Scales a map by a zoom factor from pointer or pad input, clamped to min..max, and ignores input
 * while scrolling is locked. The parent's local position is multiplied by the zoom ratio. Fleet,
 * player and jump markers get the inverse scale, and fleet textures switch to high resolution
 * above zoom 2.4.
 */
using UnityEngine;

public class ZoomMap : MonoBehaviour
{
	public float zoom = 1;

	[SerializeField] private float min = 0.7f;
	[SerializeField] private float max = 6f;

	public static float padSpeedZoom = 2f;
	
	public Transform scaleParent;
	public Transform scaleParent2;
	public Transform playerPos;
	public Transform jumpPos;
	
	public Texture2D hiResFleets;
	public Texture2D lowResFleets;
	
	public bool resetOnDisable = true;
	
	bool updateAfterEnable;

	private void OnEnable()
	{
		// The first Update after enabling calls Process(0), which reapplies the current zoom and
		// marker sizes without input.
		updateAfterEnable = true;
	}

	void Update () 
	{
		if(updateAfterEnable)
		{
			Process(0.0f);
			updateAfterEnable = false;

			return;
		}

		var val = MUI_Input.zoom ? MUI_Input.zoomVal : 0;

		if(ControllerInput.HaveUIInputFromJoystick()) 
		{
			if(ControllerInput.GetUIActionNextHold()) 
			{
				val = Time.unscaledDeltaTime * padSpeedZoom;
			}
			
			if(ControllerInput.GetUIActionPrevHold()) 
			{
				val = -Time.unscaledDeltaTime * padSpeedZoom;
			}
		}

		if(val == 0 || MUI_Scroll.Locked || MUI_Scroll_Lock.Active) 
		{
			return;
		}

		Process(val);
	}


	void Process(float zoomVal)
	{
		var pos = transform.parent.localPosition;
		// A zoomVal of 1 raises zoom from 1 to 1.5, so a parent at x 10 moves to x 15.
		pos /= zoom;
		zoom = Mathf.Clamp(zoom + zoomVal * 0.5f, min, max);
		transform.localScale = new Vector3(1,1,1) * zoom;
		pos *= zoom;
		transform.parent.localPosition = pos;

		// Markers shrink as the map grows: zoom 2 gives a scale of 0.3.
		var newScale = new Vector3(1,1,1) * 0.6f / zoom;

		if(scaleParent == null)
		scaleParent = transform.Find("Fleets");
		
		if(scaleParent != null)
		{
			ScaleFleets(newScale);
		}
		
		if(playerPos)
		playerPos.localScale = newScale;

		if(jumpPos)
		jumpPos.localScale = newScale;

		if(scaleParent2 == null)
		scaleParent2 = transform.Find("JumpLocations");

		if(scaleParent2 != null)
		foreach(Transform o in scaleParent2)
		{
			o.localScale = newScale;
		}
	}

	void ScaleFleets(Vector3 newScale)
	{
		foreach(Transform o in scaleParent)
		if(o.gameObject.name == "F")
		{
			o.localScale = newScale;
			
			if(zoom > 2.4f)
			o.GetComponent<Renderer>().material.SetTexture("_MainTex", hiResFleets);
			else
			o.GetComponent<Renderer>().material.SetTexture("_MainTex", lowResFleets);
		}
	}

	void OnDisable()
	{
		if (resetOnDisable)
		{
			Reset();
		}
	}

	public void Reset()
	{
		zoom = 1;
		transform.localScale = new Vector3(1,1,1);
	}
}
