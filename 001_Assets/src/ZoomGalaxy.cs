/*
 * Zooms by moving along local z from pointer zoom or held pad buttons, clamped to min..max; ZoomTo
 * places the view relative to a star system.
 */
using UnityEngine;
using static Unity.Mathematics.math;
using float4 = Unity.Mathematics.float4;

public class ZoomGalaxy : MonoBehaviour {

public float min;
public float max;

void Update () {	
	
	float val = 0;
	if(MUI_Input.zoom)
	{
		val = MUI_Input.zoomVal;
	}

	if(ControllerInput.HaveUIInputFromJoystick()) {

		if(ControllerInput.GetUIActionNextHold()) {
			val = Time.unscaledDeltaTime * ZoomMap.padSpeedZoom;
		}

		if(ControllerInput.GetUIActionPrevHold()) {
			val = -Time.unscaledDeltaTime * ZoomMap.padSpeedZoom;
		}

	}

	if(val==0.0f)
	{
		return;
	}

	var p = transform.localPosition;
	// Positive input lowers z.
	p.z -= val;
	p.z = clamp(p.z, min, max);
	transform.localPosition = p;
}



public void ZoomTo(StarSystem ss)
{
	var pos = ss.GetPosition().y;
	var scale = ss.GetScale();

	var newPos = Vector3.zero;
	// A system at y 5 with scale 10 gives z = 5 + 17.3 + 10 = 32.3 before clamping.
	newPos.z = pos + 1.73f * scale + 10;
	newPos.z = clamp(newPos.z, min, max);
	transform.localPosition = newPos;
}
}
