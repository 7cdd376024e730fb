using UnityEngine;

/// <summary>
/// Moves its own localPosition within a clamped range around center, driven by drag, mouse wheel or
/// calls.
/// </summary>
public class MUI_Scroll : MonoBehaviour {
	
	// Scroll boundary, in % of width/height, if useBoundary is true
	public Vector4 boundary = new Vector4(0.0f, 0.0f, 1.0f, 1.0f);

	// Allow to use mouse wheel as well
	public bool	useMouseRoll = true;
	
	public bool		scaleSpeed;

	// Allow to use boundaries
	public bool		useBoundary = false;

	// Width and height of scrollable box without moving
	public Vector2	size = new Vector2(0,6);
	
	// Move start position
	public Vector2	startOffset = new Vector2(0,3);
	
	// Speed (degrees per 'pixel' grabbed)
	public float	speed = 10;
	
	// While any MUI_InputText object is a parent during Update, block the Scroll
	static public bool	Locked { get; set; }

	private Vector3	orgPos;

	//Scale of whole area
	private Vector3 orgSize;

	// Center of scrolling
	private Vector3	center;
	
	// Calculated from center and size
	private Vector3	pos;
	private Vector2	sizeMin;
	private Vector2	sizeMax;
	private bool	initialized = false;
	private bool	started = false;

	public bool		autoCalcSize = false;

	public bool		resetOnDisable = false;

	public float	ensureVisibleMargin = 10.0f;

	private bool	thisScrollingInBoundary = false;
	
	void Awake() {
		DoInit();
	}

	private void DoInit()
	{
		if (initialized == true)
			return;
		initialized = true;
		
		// Full size kept before halving. AutoCalculateSize only checks which axes are zero.
		orgSize = size;
		
		// Stored as half extents on each side of center. Default size (0,6) with startOffset (0,3)
		// and scale 1 allows y from orgPos.y to orgPos.y+6.
		size /= 2;
		sizeMin.x = sizeMax.x = size.x;
		sizeMin.y = sizeMax.y = size.y;

		orgPos = transform.localPosition;
		
		center = orgPos;
		center.x += startOffset.x;
		center.y += startOffset.y;
	}


	void Start () {
		if (started == false) {
			started = true;
			ResetScroll();
		}

		if (autoCalcSize == true)
			doAutoCalcSize = true;
	}

	void OnEnable() {
		// Counted only if scrollable on some axis. activeScrollSet keeps one instance from being
		// counted twice.
		if (size.x > 0 || size.y > 0)
			if (activeScrollSet == false) {
				activeScrollSet = true;
				activeScrollsCnt++;
			}
	}
	private bool	activeScrollSet;
	static private int	activeScrollsCnt = 0;
	void OnDisable() {
		if (activeScrollSet == true) {
			activeScrollSet = false;
			activeScrollsCnt--;
		}
		if (activeScrollsCnt < 0)
			Debug.LogError("wrong count of MUI_Scroll");

		// The shared boundary flag is released only by the instance that set it.
		if (thisScrollingInBoundary == true) {
			thisScrollingInBoundary = false;
			scrollingInBoundary = false;
		}

		if (resetOnDisable == true)
			ResetScroll();
	}

	public static bool IsAnyScrollActive()
	{
		return activeScrollsCnt > 0;
	}

	// Reset original position to given position for next ResetPosition() and ResetScroll()
	public void ResetOrgPos(Vector3 org)
	{
		orgPos = org;
	}


	/// <summary>
	/// SetSize and SetOffset overwrite this again.
	/// </summary>
	public void SetSizeMinY(float y)
	{
		sizeMin.y = y;
	}

	public void SetSize(Vector2 _size)
	{
		DoInit();
		size = _size / 2;
		sizeMin.x = sizeMax.x = size.x;
		sizeMin.y = sizeMax.y = size.y;
	}

	public void SetOffset(Vector2 _offset)
	{
		DoInit();
		startOffset = _offset;
		// The new offset reaches center only on the next ResetScroll.
		sizeMin.x = sizeMax.x = size.x;
		sizeMin.y = sizeMax.y = size.y;
	}

	static bool scrollingInBoundary = false;

	public static bool IsAnyScrollingInBoundary()
	{
		return scrollingInBoundary;
	}
	
	public void ResetScroll() {
		DoInit();
		started = true;
		
		center = orgPos;
		center.x += startOffset.x;
		center.y += startOffset.y;
		
		// Starts from orgPos and clamps, so the scroll lands on the allowed point nearest the
		// original position.
		transform.localPosition = orgPos;
		pos = transform.localPosition;
		Clamp();
		transform.localPosition = pos;
	}

	bool doAutoCalcSize = false;
	int lastAutoCalcChecksum;

	public void AutoCalculateSize()
	{
		doAutoCalcSize = false;

		// Packs both screen dimensions into one int, e.g. 1920x1080 gives 1920 + 1080*65536 =
		// 70780800. Update compares it to detect a resize.
		lastAutoCalcChecksum = MUI_Screen.width + (MUI_Screen.height << 16);

		ResetScroll();
		// Zero-size bounds at the pivot, so the pivot is always included.
		Bounds b = new Bounds(transform.position, Vector3.zero);
		foreach(Renderer r in GetComponentsInChildren<Renderer>()) {
			if (r.enabled == false || r.gameObject == excludeFromAutoCalcSize)
				continue;
			b.Encapsulate(r.bounds);
		}
		Camera c = MUI_Input.GetCamera();
		Vector2 frustrum = c.GetCameraFrustrumSizeAt(transform.position.z)/2;
		// An axis configured with zero size stays fixed.
		if (orgSize.y == 0)
			sizeMin.y = sizeMax.y = 0;
		else {
			if (b.max.y > c.transform.position.y + frustrum.y) {
				// How far content sticks out past the visible top edge. Anything over half a scale
				// unit gets one extra scale unit, e.g. 2 becomes 3 at scale 1.
				sizeMin.y = b.max.y - (c.transform.position.y + frustrum.y);
				if (sizeMin.y > 0.5f * MUI_data.scale)
					sizeMin.y += 1 * MUI_data.scale;
			}
			else
				sizeMin.y = 0;
			if (b.min.y < c.transform.position.y - frustrum.y) {
				sizeMax.y = c.transform.position.y - frustrum.y - b.min.y;
				if (sizeMax.y > 0.5f * MUI_data.scale)
					sizeMax.y += 1 * MUI_data.scale;
			}
			else
				sizeMax.y = 0;
		}

		if (orgSize.x == 0)
			sizeMin.x = sizeMax.x = 0;
		else {
			if (b.max.x > c.transform.position.x + frustrum.x) {
				sizeMin.x = b.max.x - (c.transform.position.x + frustrum.x);
				if (sizeMin.x > 0.5f * MUI_data.scale)
					sizeMin.x += 1 * MUI_data.scale;
			}
			else
				sizeMin.x = 0;
			if (b.min.x < c.transform.position.x - frustrum.x) {
				sizeMax.x = c.transform.position.x - frustrum.x - b.min.x;
				if (sizeMax.x > 0.5f * MUI_data.scale)
					sizeMax.x += 1 * MUI_data.scale;
			}
			else
				sizeMax.x = 0;
		}

		// World overhang is converted to local units, because Clamp multiplies by localScale
		// again.
		sizeMin.x /= transform.lossyScale.x;
		sizeMin.y /= transform.lossyScale.y;

		sizeMax.x /= transform.lossyScale.x;
		sizeMax.y /= transform.lossyScale.y;

		size = sizeMin + sizeMax;
		// The range is now measured from the original position with no start offset.
		center = orgPos;
		startOffset = Vector2.zero;
		ResetScroll();

		// The size may have gone to or from zero while enabled, so the active count is adjusted
		// here.
		if (gameObject.activeSelf) {
			if (size.x > 0 || size.y > 0) {
				if (activeScrollSet == false) {
					activeScrollSet = true;
					activeScrollsCnt++;
				}
			}
			else {
				if (activeScrollSet == true) {
					activeScrollSet = false;
					activeScrollsCnt--;
				}
			}
		}
	}


	void OnDrawGizmosSelected() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(transform.position + new Vector3(startOffset.x, startOffset.y, 0), new Vector3(size.x, size.y, 0.1f));
	}

	// Update
	void Update () {
		if (autoCalcSize == true && lastAutoCalcChecksum != MUI_Screen.width + (MUI_Screen.height << 16))
			doAutoCalcSize = true;
		if (doAutoCalcSize == true)
			AutoCalculateSize();

		// mouse drag scroll
		if (Locked == false && MUI_Scroll_Lock.Active == false && MUI_Input.drag == true && !MUI_Input.movable && MUI_ClippedScroll.IsAnyScrollingInBoundary() == false) {
			if (useBoundary == true) {
				// Mouse position normalized to 0..1. boundary is (minX, minY, maxX, maxY).
				float mx = Input.mousePosition.x * 1.0f / Screen.width;
				float my = Input.mousePosition.y * 1.0f / Screen.height;
				// This return also skips the mouse wheel handling for this frame.
				if (mx < boundary.x || my < boundary.y || mx > boundary.z || my > boundary.w)
					return;
				if (scrollingInBoundary == false) {
					thisScrollingInBoundary = true;
					scrollingInBoundary = true;
				}
			}
			
			float dmul = 1.0f;
			if (scaleSpeed == true)
				dmul = 1.0f / MUI_data.scale;
			
			pos = transform.localPosition;
			Vector3 d = MUI_Input.vDrag;
			// Dividing by screen height keeps a gesture's travel the same at any resolution: drag
			// 100, speed 10, height 1000 gives 1 unit.
			pos += d * dmul * speed / Screen.height;
			Clamp();
			transform.localPosition = pos;
		}
		else if (thisScrollingInBoundary == true) {
			thisScrollingInBoundary = false;
			scrollingInBoundary = false;
		}
		
		// mouse wheel up/down - no need for checking drag
		float mouseWheel = Input.GetAxis("Mouse ScrollWheel");
		if (useMouseRoll == true) {
			// do not do anything if mouse wheel is too small
			if (mouseWheel > 0.1f || mouseWheel < -0.1f) {
				// allow mouse wheel scrolling if Drag is not active - two fingers on touch pad would mimic mouse drag and mouse wheel at the same time!
				// PC: Pressing mouse key + moving mouse wheel -> no issue with zoom
				// MAC: Pressing mouse key + moving mouse wheel -> no issue with zoom since MUI_Input is returning drag key without mouse button pressed
				// iPhone: One finger on multitouch mimics mouse drag but not mouse wheel move
				// Flash: Mouse drag does not work very well at all, mouse wheel works really badly and mimics wheel up/down also when you drag down slowly

				bool ok = true;
				if (useBoundary == true) {
					float mx = Input.mousePosition.x * 1.0f / Screen.width;
					float my = Input.mousePosition.y * 1.0f / Screen.height;
					if (mx < boundary.x || my < boundary.y || mx > boundary.z || my > boundary.w)
						ok = false;
					else {
						MUI_Input.zoom = false;	// need this for Mac - test Scroll 8 - because it thinks we are zooming out when we are not due to mouse wheel triggering it
						MUI_Input.zoomVal = 0;
					}
				}
				if (ok == true) {
					pos = transform.localPosition;
					Vector3 useAxis = Vector3.zero;
					// The wheel drives y when there is a vertical range, otherwise x. The sign is
					// flipped on y.
					if (size.y > 0)
						useAxis.y = -mouseWheel;
					else if (size.x > 0)
						useAxis.x = mouseWheel;
					pos += useAxis * speed;
					Clamp();
					transform.localPosition = pos;
				}
			}
		}
	}

	public float GetScrollPosY()
	{
		// Sign matches ScrollTo, so ScrollTo(x, GetScrollPosY()) keeps y unchanged.
		return  -transform.localPosition.y;
	}

	// Set current position to value
	public void ScrollTo(float x, float y)
	{
		// Called before Start, the scroll first resets so center and pos are valid.
		if (started == false)
			ResetScroll();
		pos = transform.localPosition;
		pos.x = -x;
		pos.y = -y;
		Clamp();
		transform.localPosition = pos;
	}

	// Move current position by offset values
	public void ScrollOffset(float x, float y)
	{
		if (started == false)
			ResetScroll();
		pos = transform.localPosition;
		pos.x += x;
		pos.y += y;
		Clamp();
		transform.localPosition = pos;
	}

	// Move current position to bottom, just important for Y
	public void ScrollToBottom()
	{
		if (started == false)
			ResetScroll();
		pos = transform.localPosition;
		float yy = sizeMax.y * transform.localScale.y;
		pos.y = center.y + yy;
		Clamp();
		transform.localPosition = pos;
	}

	public bool IsScrolledToBottom()
	{
		float yy = sizeMax.y * transform.localScale.y;
		// Uses the cached pos and allows 0.5 units of tolerance.
		if (Mathf.Abs(pos.y - (center.y + yy)) < 0.5f)
			return true;
		return false;
	}

	public bool IsAllOnScreen()
	{
		return sizeMax.y == 0 && center.y == 0 && pos.y == 0;
	}

	// Clamp current position vector by current center and sizes
	public void Clamp()
	{
		// Extents are local units scaled by our own localScale. The range is [center - min, center
		// + max].
		float xx = sizeMin.x * transform.localScale.x;
		float yy = sizeMin.y * transform.localScale.y;
		float XX = sizeMax.x * transform.localScale.x;
		float YY = sizeMax.y * transform.localScale.y;
		pos.x = Mathf.Clamp(pos.x, center.x - xx, center.x + XX);
		pos.y = Mathf.Clamp(pos.y, center.y - yy, center.y + YY);
	}

	// Recalculate position after parent scale change
	// (Zoom supersedes the separate functions Clamp and ResetPosition)
	// DEPRECATED - public function unnecessary, object may have different parent after Zoom - when adding new ClippedScroll for example
	public void UpdateZoom()
	{
		pos = transform.localPosition;
		Clamp();
		transform.localPosition = pos;
	}

	public GameObject titleBarOver;

	public GameObject excludeFromAutoCalcSize;
	
	/// <summary>
	/// Scrolls so the world point lies inside the visible area, inset by ensureVisibleMargin times
	/// scale.
	/// </summary>
	public void EnsureVisible(Vector3 point, float scale = 0)
	{
		// scale is used if parent with different scale than our transform
		if (scale <= 0)
			scale = MUI_data.scale;

		Camera c = MUI_Input.GetCamera();
		Vector2 frustrum = c.GetCameraFrustrumSizeAt(point.z);
		Vector2 offset = Vector2.zero;
		float miny = c.transform.position.y + frustrum.y/2 - ensureVisibleMargin * scale;
		float maxy = c.transform.position.y - frustrum.y/2 + ensureVisibleMargin * scale;
		float minx = c.transform.position.x - frustrum.x/2 + ensureVisibleMargin * scale;
		float maxx = c.transform.position.x + frustrum.x/2 - ensureVisibleMargin * scale;
		if (titleBarOver != null) {
			if (titleBarOver.GetComponent<Renderer>() != null) {
				miny = Mathf.Min(miny, titleBarOver.GetComponent<Renderer>().bounds.min.y);
			}
		}
		if (point.y > miny)			// we go from top of screen down, miny is actually higher value of y
			offset.y = -(point.y - miny);
		else if (point.y < maxy)
			offset.y = maxy - point.y;
		if (point.x > maxx)
			offset.x = -(point.x - maxx);
		else if (point.x < minx)
			offset.x = minx - point.x;

		if (offset == Vector2.zero)
			return;

		// World offset converted to local units.
		offset /= scale;

		pos = transform.localPosition;
		pos.x += offset.x;
		pos.y += offset.y;
		if (offset.y < 0)
		{
			float y = sizeMin.y * transform.localScale.y;
			// When moving down to within 2 units of the lower limit, it snaps to the limit.
			if (pos.y - (center.y - y) < 2)
				pos.y = center.y - y;
		}
		Clamp();
		transform.localPosition = pos;
	}
}
