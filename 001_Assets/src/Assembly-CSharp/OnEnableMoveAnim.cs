/*
 * Each time the object is enabled, it jumps to a start point and slides back to its authored local
 * position after startDelay seconds, taking moveTime seconds, with progress raised to speedPow for
 * easing.
 */
using UnityEngine;

public class OnEnableMoveAnim : MonoBehaviour
{
	private void OnEnable()
	{
		// Endpoints are captured on the first enable only. Without startPosition, the move is
		// turned off by zeroing moveTime.
		if (this.init)
		{
			this.init = false;
			this.endPos = base.transform.localPosition;
			if (this.startPosition != null)
			{
				// Moving to startPosition and then reading localPosition converts that world
				// position into this object's local space before endPos is restored.
				base.transform.position = this.startPosition.transform.position;
				this.startPos = base.transform.localPosition;
				base.transform.localPosition = this.endPos;
			}
			else
			{
				this.startPos = this.endPos;
				this.moveTime = 0f;
			}
		}
		if (this.moveTime == 0f)
		{
			this.moving = false;
			return;
		}
		base.transform.localPosition = this.startPos;
		this.startTime = Time.time;
		this.moving = true;
	}

	private void Update()
	{
		if (!this.moving)
		{
			return;
		}
		if (Time.time - this.startTime <= this.startDelay)
		{
			return;
		}
		float progress = Mathf.Min((Time.time - this.startTime - this.startDelay) / this.moveTime, 1f);
		if (progress >= 1f)
		{
			base.transform.localPosition = this.endPos;
			this.moving = false;
		}
		base.transform.localPosition = this.startPos + (this.endPos - this.startPos) * Mathf.Pow(progress, this.speedPow);
	}

	public GameObject startPosition;

	public float startDelay;

	public float moveTime;

	public float speedPow;

	protected Vector3 startPos;

	protected Vector3 endPos;

	protected float startTime;

	protected bool moving;

	protected bool init = true;
}
