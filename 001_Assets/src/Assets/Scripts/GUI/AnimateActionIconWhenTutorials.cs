/*
 * Pulses an action icon's colour and scale while the tutorial is on one of steps and no
 * stopIfObjectActive object is active, and restores the originals when it stops. The icon comes
 * from controllerSelectable's ActionIconCreated event, and its starting look is stored then.
 */
using System.Linq;
using UnityEngine;

public class AnimateActionIconWhenTutorials : MonoBehaviour
{
	public eTutorial[] steps;

	public GameObject[] stopIfObjectActive;

	public ControllerSelectable controllerSelectable;

	public Color blinkColor;

	public Vector3 blinkScale;

	public float animationSpeed = 3f;

	private Color originalColor;

	private Vector3 originalScale;

	private bool animating;

	private TextMesh icon;

	public void Awake()
	{
		controllerSelectable.ActionIconCreated += OnActionIconCreated;
	}

	private void OnDestroy()
	{
		if ((bool)controllerSelectable)
		{
			controllerSelectable.ActionIconCreated -= OnActionIconCreated;
		}
	}

	private void OnActionIconCreated(GameObject iconObject)
	{
		icon = iconObject.GetComponent<TextMesh>();
		originalColor = icon.color;
		originalScale = icon.transform.localScale;
	}

	private bool ShouldAnimate()
	{
		if (steps.Contains((eTutorial)Tutorial.GetStep()))
		{
			// With an empty stopIfObjectActive, All returns true.
			return stopIfObjectActive.All((GameObject go) => !go.activeSelf);
		}
		return false;
	}

	public void Update()
	{
		if (Tutorial.IsFinished())
		{
			base.enabled = false;
			return;
		}
		// Toggles only when the result changes, so Reset runs once when the pulse stops.
		if (animating != ShouldAnimate())
		{
			animating = !animating;
			if (!animating && (bool)icon)
			{
				Reset();
			}
		}
		if (animating && !(icon == null))
		{
			// |sin| repeats every π/animationSpeed seconds, about 1.05 s at 3.
			float t = Mathf.Abs(Mathf.Sin(Time.time * animationSpeed));
			icon.color = Color.Lerp(originalColor, blinkColor, t);
			icon.transform.localScale = Vector3.Lerp(originalScale, blinkScale, t);
		}
	}

	private void Reset()
	{
		icon.color = originalColor;
		icon.transform.localScale = originalScale;
	}
}
