using System;
using UnityEngine;

// Slider 0..1 of a MUI_data setting (stateNum), or of a custom value once SetCustomVal is used.
// Pressing and dragging on its collider moves the knob between min and max along the local X axis.
public class MUI_Slider : MonoBehaviour
{
	public eSlider stateNum;
	public Transform knob;
	public float min = -1f;
	public float max = 1f;

	protected float val;
	protected bool customVal;
	protected bool dragging;
	protected Action<MUI_Slider, float> valChangedCallback;

	protected virtual int Axis
	{
		get { return 0; }
	}

	void OnEnable()
	{
		if (!customVal)
			val = MUI_data.GetFloat(stateNum);
		UpdateKnob();
	}

	public float GetVal()
	{
		return val;
	}

	public void SetVal(float v)
	{
		val = Mathf.Clamp01(v);
		if (!customVal)
			MUI_data.SetFloat(stateNum, val);
		UpdateKnob();
		if (valChangedCallback != null)
			valChangedCallback(this, val);
	}

	public void SetCustomVal(float v)
	{
		customVal = true;
		val = Mathf.Clamp01(v);
		UpdateKnob();
	}

	public void SetValChangedCallback(Action<MUI_Slider, float> callback)
	{
		valChangedCallback = callback;
	}

	void Down()
	{
		dragging = true;
		SetVal(ValueAt(MUI_Input.hitPointMUI));
	}

	void Up()
	{
		dragging = false;
	}

	void Update()
	{
		if (!dragging)
			return;
		Camera cam = MUI_Input.GetCamera();
		if (!Input.GetMouseButton(0) || cam == null)
		{
			dragging = false;
			return;
		}
		// the pointer on the slider's plane
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		float d = Vector3.Dot(transform.forward, ray.direction);
		if (Mathf.Abs(d) < 1e-6f)
			return;
		Vector3 p = ray.origin + ray.direction * (Vector3.Dot(transform.position - ray.origin, transform.forward) / d);
		float v = ValueAt(p);
		if (v != val)
			SetVal(v);
	}

	float ValueAt(Vector3 worldPoint)
	{
		return Mathf.InverseLerp(min, max, transform.InverseTransformPoint(worldPoint)[Axis]);
	}

	void UpdateKnob()
	{
		if (knob == null)
			return;
		Vector3 p = knob.localPosition;
		p[Axis] = Mathf.Lerp(min, max, val);
		knob.localPosition = p;
	}
}
