using UnityEngine;

// Press look of a MUI button (shrinks while pressed) and its enabled state (a disabled button is dimmed and not clickable).
public class MUI_click_Effect : MonoBehaviour
{
	public float pressedScale = 0.95f;
	public float disabledAlpha = 0.4f;

	bool isEnabled = true;
	bool pressed;
	Vector3 normalScale;

	void Awake()
	{
		normalScale = transform.localScale;
	}

	public bool IsEnabled()
	{
		return isEnabled;
	}

	public bool IsDisabled()
	{
		return !isEnabled;
	}

	void Down()
	{
		if ( !isEnabled || pressed )
			return;
		pressed = true;
		normalScale = transform.localScale;
		transform.localScale = normalScale * pressedScale;
	}

	void Up()
	{
		if ( !pressed )
			return;
		pressed = false;
		transform.localScale = normalScale;
	}

	void OnDisable()
	{
		Up();
	}

	public void SetEnabled( bool on )
	{
		isEnabled = on;
		Up();

		Collider c = GetComponent<Collider>();
		if ( c != null )
			c.enabled = on;

		Renderer r = GetComponent<Renderer>();
		if ( r != null )
		{
			Color col = r.material.color;
			col.a = on ? 1f : disabledAlpha;
			r.material.color = col;
		}
	}

	void Disable()
	{
		SetEnabled( false );
	}
}
