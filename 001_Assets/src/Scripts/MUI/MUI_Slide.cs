/*
 * Pages through a list of transforms with drag gestures along one axis. Each Update reads
 * MUI_Input's drag and converts it to world units near this object. Once the drag passes a
 * threshold, it picks a direction, moves currentIndex by one or more steps and notifies the
 * navigation dots and callbacks. It then either animates the items toward their slots or fires
 * OnSlide at once. After a slide, input is ignored until the finger lifts; item i sits at
 * primaryPosition plus (i − currentIndex) × size along the axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class MUI_Slide : MonoBehaviour
{
	/// <summary>
	/// Flag values, so allowedDirection can combine directions through EnumFlagsAttribute.
	/// </summary>
	public enum Direction
	{
		None = 0,
		Up = 1 << 0,
		Down = 1 << 1,
		Left = 1 << 2,
		Right = 1 << 3
	}

	public delegate void SlideEvent(Direction direction);
	public delegate void SlideIndexChanged(int index);

	public bool animate = true;
	public SlideEvent OnSlide;
	public SlideEvent OnSlideBegin;
	public SlideEvent OnSlideEnd;
	public SlideIndexChanged OnIndexChanged;

	public Transform primaryPosition;
	public float size;
	public bool useBounds = false;
	public Vector4 boundary;
	public Transform[] initTransforms;

	[EnumFlagsAttribute] public Direction allowedDirection;
	public Direction drawDirection;

	public MUI_SlideNavigation nav;

	/// <summary>
	/// Start converts these to world units; after that, dragThreshold holds the squared threshold
	/// compared with the squared drag length, and dragThresholdSquared holds the unsquared value
	/// used to count extra steps.
	/// </summary>
	float dragThreshold = 20;
	float dragThresholdSquared = 20;

	Vector2 frustum;

	List<Transform> list = new List<Transform>();
	bool doAnimation = false;
	Vector3 animDirection;
	const float animSpeed = 5.0f;
	/// <summary>
	/// Set to −1 when drawDirection has Left or Up, which flips both the item layout and the index
	/// steps.
	/// </summary>
	int drawDir = 1;

	int currentIndex;
	int moveIndices;
	bool waitForFingerUp;
	Direction direction;

	void Awake()
	{
		// Only one axis may be allowed; enabling both only logs an error.
		if ((allowedDirection & (Direction.Up | Direction.Down)) != 0 && (allowedDirection & (Direction.Left | Direction.Right)) != 0)
			Debug.LogError("MUI_Slide can't have both axis to slide!", gameObject);

		if (drawDirection.HasFlag(Direction.Left) || drawDirection.HasFlag(Direction.Up))
			drawDir = -1;

		if (nav != null)
			nav.Clear();

		if (initTransforms.Length != 0)
			AddTransform(initTransforms);
	}

	void Start()
	{
		// Half the camera frustum size at this object's distance, used by GetSpeed to turn screen
		// fractions into world units.
		float dist = MUI_Input.GetCamera().transform.InverseTransformPoint(transform.position).magnitude;
		frustum = MUI_Input.GetCamera().GetCameraFrustrumSizeAt(dist) / 2.0f;

		var threshold = new Vector2(dragThreshold, dragThreshold);
		AdjustVector(ref threshold);

		dragThreshold = threshold.x * threshold.x;
		dragThresholdSquared = threshold.x;
	}

	void Update()
	{
		UpdateAnimation();

		// After a slide, or a drag that began outside the boundary, each frame is skipped until
		// MUI_Input reports the finger lifted.
		if (waitForFingerUp)
		{
			if (MUI_Input.WasNowFingerUp())
			{
				waitForFingerUp = false;
			}
			return;
		}

		if (!MUI_Input.drag)
			return;

		if (useBounds)
		{
			// The boundary is in normalised screen space: x and y are the minimum, z and w the
			// maximum, for the drag start point.
			var touchX = MUI_Input.dragStart.x / MUI_Screen.width;
			var touchY = MUI_Input.dragStart.y / MUI_Screen.height;

			touchX = Mathf.Clamp(touchX, 0, 1);
			touchY = Mathf.Clamp(touchY, 0, 1);

			if (!(touchX >= boundary.x && touchY >= boundary.y && touchX <= boundary.z && touchY <= boundary.w))
			{
				waitForFingerUp = true;
				return;
			}
		}

		var drag = new Vector2(MUI_Input.vDrag.x, MUI_Input.vDrag.y);
		AdjustVector(ref drag);

		var dist = drag.sqrMagnitude;

		if (dist > dragThreshold)
		{
			// The larger component picks the axis; before drawDir is applied, dragging right
			// lowers the index and dragging up raises it.
			if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y))
			{
				if (drag.x > 0)
				{
					direction = Direction.Right;
					animDirection = Vector3.right;
					moveIndices = -1;
				}
				else
				{
					direction = Direction.Left;
					animDirection = Vector3.right;
					moveIndices = +1;
				}
			}
			else
			{
				if (drag.y > 0)
				{
					direction = Direction.Up;
					animDirection = -Vector3.up;
					moveIndices = 1;
				}
				else
				{
					direction = Direction.Down;
					animDirection = -Vector3.up;
					moveIndices = -1;
				}
			}

			// A disallowed direction returns without changing the index, and waitForFingerUp stays
			// false, so the same drag is tested again next frame.
			if ((allowedDirection & direction) != direction)
				return;

			// Example: a threshold of 1 unit and a drag of 3.2 units give (int)(3.2 / 1.5) = 2
			// steps; the clamp then keeps currentIndex within 0..Count−1.
			int additionalMoves = (int)(Mathf.Sqrt(dist) / (dragThresholdSquared * 1.5f));
			moveIndices *= Mathf.Max(1, additionalMoves);
			moveIndices = Mathf.Clamp(moveIndices * drawDir, -currentIndex, list.Count - 1 - currentIndex);

			currentIndex += moveIndices;
			if (list.Count == 0)
			{
				return;
			}

			if (nav != null)
				nav.Set(currentIndex);

			if (OnIndexChanged != null)
				OnIndexChanged(currentIndex);

			if (animate)
			{
				waitForFingerUp = true;
				doAnimation = true;

				if (OnSlideBegin != null)
					OnSlideBegin(direction);
			}
			else
			{
				waitForFingerUp = true;

				if (OnSlide != null)
					OnSlide(direction);
			}
		}
	}

	void UpdateAnimation()
	{
		if (doAnimation)
		{
			for (int i = 0; i < list.Count; i++)
			{
				int val = i - currentIndex;
				// Each frame, items move a fraction (unscaledDeltaTime × 5) of the remaining
				// distance toward their slots, so the motion eases out and ignores time scale; z
				// is restored afterwards.
				Vector3 newPos = Vector2.Lerp(list[i].position, primaryPosition.position + animDirection * val * size * drawDir, Time.unscaledDeltaTime * animSpeed);
				newPos.z = list[i].position.z;

				list[i].position = newPos;
			}

			// The animation ends when the current item is within 0.01 units of primaryPosition in
			// x and y.
			if (((Vector2)list[currentIndex].position - (Vector2)primaryPosition.position).sqrMagnitude < 0.0001f)
			{
				doAnimation = false;

				if (OnSlideEnd != null)
					OnSlideEnd(direction);
			}
		}
	}

	/// <summary>
	/// Appends the items, rebuilds the dots for the new count and snaps every item to its slot
	/// relative to currentIndex.
	/// </summary>
	public void AddTransform(params Transform[] t)
	{
		list.AddRange(t);
		if (nav != null)
		{
			nav.Clear();
			nav.Build(list.Count);
		}
		ResetPosition(true);
	}

	public void AddTransform(params GameObject[] g)
	{
		for (int i = 0; i < g.Length; i++)
			list.Add(g[i].transform);

		if (nav != null)
		{
			nav.Clear();
			nav.Build(list.Count);
		}
		ResetPosition(true);
	}

	/// <summary>
	/// Unlike AddTransform, this updates neither the dots nor the positions until ApplyData runs.
	/// </summary>
	public void AddSingle(Transform t)
	{
		list.Add(t);
	}

	public void ApplyData()
	{
		if (nav != null)
		{
			nav.Clear();
			nav.Build(list.Count);
		}
		ResetPosition(true);
	}

	public void Clear()
	{
		list.Clear();
		currentIndex = 0;
		doAnimation = false;

		if (nav != null)
			nav.Clear();
	}

	public Transform GetItem(int idx)
	{
		return list[idx];
	}

	/// <summary>
	/// Returns the live list, so changes callers make to it affect paging directly.
	/// </summary>
	public List<Transform> GetList()
	{
		return list;
	}

	/// <summary>
	/// Places items to the right when Right is allowed, otherwise downward. With relative false,
	/// item 0 sits at primaryPosition. Example: with size 2, currentIndex 1 and drawDir 1, item 3
	/// lands at primary + (0, −4).
	/// </summary>
	void ResetPosition(bool relative)
	{
		Vector3 direction = -Vector3.up;

		if ((allowedDirection & Direction.Right) == Direction.Right)
			direction = Vector3.right;

		for (int i = 0; i < list.Count; i++)
		{
			int val = i - currentIndex;
			if (!relative)
				val = i;

			Vector3 newPos = primaryPosition.position + direction * val * size * drawDir;
			newPos.z = list[i].position.z;

			list[i].position = newPos;
		}

		if (nav != null)
			nav.Set(0);
	}

	/// <summary>
	/// Sets the index without clamping and snaps the items at once, with no animation or callbacks.
	/// </summary>
	public void SetIndex(int idx)
	{
		currentIndex = idx;
		ResetPosition(true);
	}

	/// <summary>
	/// Example: with a screen height of 1080, frustum.y 5 and unit scales, a 540-pixel vertical
	/// drag gives 540/1080 × 10 = 5 units; x is also divided by height, through width and aspect.
	/// </summary>
	void AdjustVector(ref Vector2 v)
	{
		float scrW = MUI_Screen.width;
		float scrH = MUI_Screen.height;
		float speed = GetSpeed();

		v.x = (v.x / scrW) * (scrW / scrH) * speed;
		v.y = (v.y / scrH) * speed;
	}

	/// <summary>
	/// The full visible height at this distance, divided by the parents' y scale (lossy over
	/// local).
	/// </summary>
	float GetSpeed()
	{
		return 1.0f / transform.lossyScale.y * frustum.y * 2 * transform.localScale.y;
	}
}
