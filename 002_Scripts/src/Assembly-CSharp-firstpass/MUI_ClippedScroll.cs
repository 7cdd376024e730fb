/*
 * Clips a scrollable UI hierarchy to a rectangle that hangs below this object's pivot. A child
 * container is moved in local space between limits taken from the merged renderer bounds of its
 * contents. Renderers under it are switched to clip-capable materials, and their _ClipMin/_ClipMax
 * shader values are set to that rectangle. Box colliders under the container are disabled or
 * trimmed so that only visible parts take input. Public calls and OnEnable mostly just set flags,
 * and LateUpdate does the work in a fixed order: resize to contents, fit the background to the
 * screen, recompute limits and scrollbars, then reset the position. Update feeds drag and
 * mouse-wheel input through Scroll, which clamps the position and then calls UpdateScroll to place
 * the scrollbars and refresh the colliders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake logs an error unless the container sits at local x,y 0 with x,y scale 1 and this object
/// has x,y scale 1, because the clip and scroll math below relies on those values.
/// </summary>
public class MUI_ClippedScroll : MonoBehaviour
{
    /// <summary>
    /// Width and height of the clip rectangle in this object's local units. The rectangle's top
    /// edge is at the pivot and it is centred horizontally on it.
    /// </summary>
    public Vector2 scrollSize = new Vector2(5f, 5f);

    /// <summary>
    /// When false, IsScreenPointInBounds accepts every screen point, so drags and the mouse wheel
    /// act no matter where they happen.
    /// </summary>
    public bool useBoundary;

    /// <summary>
    /// World-space gap kept between the bottom of clipBkgToScreen and the bottom edge of the
    /// orthographic camera view.
    /// </summary>
    public float clipScreenBottomMargin = 0.2f;

    /// <summary>
    /// Extra space added below the content bounds, so the last content ends a little above the
    /// bottom of the clip area.
    /// </summary>
    public float boundsMarginY = 0.1f;

    public GameObject container;

    public GameObject scrollbarVert;

    public GameObject scrollbarHorz;

    /// <summary>
    /// Background whose y scale ClipBkgToScreen, AdjustScrollSizeToContents and
    /// RestoreOrgScrollSize change together with scrollSize.y. Without it,
    /// AdjustScrollSizeToContents does nothing.
    /// </summary>
    public GameObject clipBkgToScreen;

    public bool resetScrollPositionOnEnable;

    public bool autoAdjustToContents;

    /// <summary>
    /// When set, AdjustScrollSizeToContents never shrinks the height below the value captured in
    /// Awake.
    /// </summary>
    public bool keepMinOrgScrollSize;

    /// <summary>
    /// Colliders on these objects and on all their descendants are left untouched by
    /// UpdateColliders.
    /// </summary>
    public GameObject[] ignoreCollidersOfSubobjects;

    private bool awakeCalled;

    /// <summary>
    /// World-space clip rectangle, rebuilt by UpdateAfterChanged from scrollSize and the parent
    /// scale. It is written into every clipped material and tested against colliders and screen
    /// points.
    /// </summary>
    protected Bounds clipArea;

    /// <summary>
    /// Allowed range of the container's local x,y. A size of zero on an axis means nothing
    /// overflows there and that axis cannot scroll.
    /// </summary>
    protected Bounds scrollMargin;

    /// <summary>
    /// Scale a scrollbar has when it fills its whole track; SetSize sets the axis component to
    /// scrollSize. The ratio of the bar's current scale to this value is the fraction of the track
    /// the bar covers.
    /// </summary>
    protected Vector3 scrollbarVert_scale;

    protected Vector3 scrollbarHorz_scale;

    /// <summary>
    /// Set by OnScrollBarDown when a bar is pressed. StepDrag reads it once when a drag begins to
    /// choose a bar drag over a content drag.
    /// </summary>
    protected bool scrollbarVertDown;

    protected bool scrollbarHorzDown;

    protected bool dragScrollbarVert;

    protected bool dragScrollbarHorz;

    protected bool dragging;

    /// <summary>
    /// Set when a drag begins outside the bounds, so this scroll ignores that whole drag even if
    /// the pointer later moves inside.
    /// </summary>
    protected bool blockDragOutsideBounds;

    protected Vector2 scrollSizeOrg;

    /// <summary>
    /// Background y scale captured the first time ClipBkgToScreen runs. Zero means not captured
    /// yet; the resize methods reset it to zero so it is captured again.
    /// </summary>
    protected float clipBkgOrgSizeY;

    protected bool doClipBkgToScreen;

    /// <summary>
    /// Encodes width + (height &lt;&lt; 16) so that Update notices any screen resolution change
    /// with one comparison.
    /// </summary>
    protected int lastScreenSizeChecksum;

    protected bool changedContents = true;

    /// <summary>
    /// When set, every ContentsChanged call also schedules a resize to the contents.
    /// </summary>
    protected bool autoAdjustToContentsAfterChanges;

    protected bool setAutoAdjustToContents;

    protected bool resetScrollPos;

    protected bool freezeScroll;

    protected List<BoxColliderInfo> boxCollidersOrgSize = new List<BoxColliderInfo>();

    /// <summary>
    /// Objects whose box colliders were disabled for lying wholly outside the clip area.
    /// </summary>
    protected List<GameObject> clippedOutChilds = new List<GameObject>();

    /// <summary>
    /// Instances that are enabled now, in the order they were enabled. GetActiveScroll searches it
    /// from newest to oldest.
    /// </summary>
    protected static List<MUI_ClippedScroll> enabledScrolls = new List<MUI_ClippedScroll>();

    private bool thisScrollingInBoundary;

    /// <summary>
    /// Shared by all instances. It is true while some instance is dragging overflowing content, and
    /// only the instance that set it clears it (thisScrollingInBoundary).
    /// </summary>
    private static bool scrollingInBoundary;

    /// <summary>
    /// Loaded once from Resources in Awake and shared by all instances. It maps fonts and materials
    /// to their clipped variants.
    /// </summary>
    protected static MUI_ClippedScroll_Materials clippedMaterials;

    /// <summary>
    /// Scrollbar length never falls below 20% of its track, however large the content is.
    /// </summary>
    private const float minScrollbarSize = 0.2f;

    private const float mouseWheelSpeed = 5f;

    private const float boundsMarginX = 0.1f;

    /// <summary>
    /// Recursively opens the clip window of already-clipped materials to ±100 world units around
    /// each object, which in effect removes clipping. It does not descend below an object that has
    /// its own MUI_ClippedScroll, but that object's own renderer is still processed.
    /// </summary>
    public static void UpdateMaterialsForObjectsWithoutClippedScroll(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        Renderer goRenderer = go.GetComponent<Renderer>();
        // Only materials that already expose _ClipMinX are touched; renderer.material gives the
        // renderer its own material instance, so the shared material stays unchanged.
        if (goRenderer != null && goRenderer.sharedMaterial != null && goRenderer.sharedMaterial.HasProperty("_ClipMinX") && go.GetComponent<MUI_ClippedScroll_DontClip>() == null)
        {
            goRenderer.material.SetFloat("_ClipMinX", go.transform.position.x - 100f);
            goRenderer.material.SetFloat("_ClipMaxX", go.transform.position.x + 100f);
            goRenderer.material.SetFloat("_ClipMinY", go.transform.position.y - 100f);
            goRenderer.material.SetFloat("_ClipMaxY", go.transform.position.y + 100f);
        }
        if (go.GetComponent<MUI_ClippedScroll>() != null)
        {
            return;
        }
        if (go.transform == null)
        {
            return;
        }
        if (go.transform.childCount == 0)
        {
            return;
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            if (go.transform.GetChild(i).gameObject != null)
            {
                MUI_ClippedScroll.UpdateMaterialsForObjectsWithoutClippedScroll(go.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Single-object form of the method above. It does nothing when the object or any parent has a
    /// MUI_ClippedScroll, and it never recurses into children.
    /// </summary>
    public static void UpdateMaterialForObjectWithoutClippedScroll(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        if (go.GetComponentInParent<MUI_ClippedScroll>() != null)
        {
            return;
        }
        Renderer goRenderer = go.GetComponent<Renderer>();
        if (goRenderer != null && goRenderer.sharedMaterial != null && goRenderer.sharedMaterial.HasProperty("_ClipMinX") && go.GetComponent<MUI_ClippedScroll_DontClip>() == null)
        {
            goRenderer.material.SetFloat("_ClipMinX", go.transform.position.x - 100f);
            goRenderer.material.SetFloat("_ClipMaxX", go.transform.position.x + 100f);
            goRenderer.material.SetFloat("_ClipMinY", go.transform.position.y - 100f);
            goRenderer.material.SetFloat("_ClipMaxY", go.transform.position.y + 100f);
        }
    }

    private void Awake()
    {
        awakeCalled = true;
        // The clipped-material table is static, so the prefab is loaded only by the first instance
        // to wake. If loading fails, this Awake returns early and skips the size setup below.
        if (clippedMaterials == null)
        {
            GameObject clippedMaterialsPrefab = Resources.Load("UI/ClippedMaterials") as GameObject;
            if (clippedMaterialsPrefab == null)
            {
                Debug.LogError("Resources/UI/ClippedMaterials not found");
                return;
            }
            clippedMaterials = clippedMaterialsPrefab.GetComponent<MUI_ClippedScroll_Materials>();
            if (clippedMaterials == null)
            {
                Debug.LogError("not found MUI_ClippedScroll_Materials in Resources/UI/ClippedMaterials");
            }
        }
        if (container == null)
        {
            Debug.LogError("container is null");
        }
        else if (container.transform.localPosition.x != 0f || container.transform.localPosition.y != 0f || container.transform.localScale.x != 1f || container.transform.localScale.y != 1f)
        {
            Debug.LogError("container x,y must be 0 and scale must be 1");
        }
        if (base.transform.localScale.x != 1f || base.transform.localScale.y != 1f)
        {
            Debug.LogError("scroll main object scale must be 1");
        }
        // SetSize must run before scrollSizeOrg is captured, so that the scrollbar base scales
        // match the initial size.
        SetSize(scrollSize);
        scrollSizeOrg = scrollSize;
        if (autoAdjustToContents)
        {
            // This only schedules the resize; it happens in the next LateUpdate, once all objects
            // are awake.
            AutoAdjustToContents();
        }
    }

    private void OnEnable()
    {
        enabledScrolls.Add(this);
        // Forces the next LateUpdate to rebuild the clip area, materials, limits and colliders,
        // because the hierarchy may have changed while this object was disabled.
        ContentsChanged();
        if (resetScrollPositionOnEnable)
        {
            resetScrollPos = true;
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < enabledScrolls.Count; i++)
        {
            if (enabledScrolls[i] == this)
            {
                enabledScrolls.RemoveAt(i);
                break;
            }
        }
        // Clears the shared flag only if this instance set it, so that another scroll's active
        // drag is not cancelled.
        if (thisScrollingInBoundary)
        {
            thisScrollingInBoundary = false;
            scrollingInBoundary = false;
        }
    }

    private void Start()
    {
        // Fits the background to the screen on the first LateUpdate.
        if (clipBkgToScreen != null)
        {
            doClipBkgToScreen = true;
        }
    }

    private void OnDrawGizmos()
    {
        Vector2 scale = Scale();
        Gizmos.color = Color.cyan;
        // Draws the clip rectangle: centred half its height below the pivot, sized by scrollSize
        // times the parent scale.
        Vector3 center = base.transform.position - new Vector3(0f, scale.y * scrollSize.y * 0.5f, 0f);
        Vector3 size = new Vector3(scale.x * scrollSize.x, scale.y * scrollSize.y, 0.2f);
        Gizmos.DrawWireCube(center, size);
    }

    private Vector2 Scale()
    {
        return MUI_ClippedScroll.Scale(base.gameObject, false);
    }

    /// <summary>
    /// Multiplies local x,y scales up the parent chain; the object itself is included only when
    /// inclSelfScale is true. Example: parent scale 2 under a root of scale 0.5 gives 1, so local
    /// and world units match.
    /// </summary>
    public static Vector2 Scale(GameObject go, bool inclSelfScale)
    {
        Vector2 result = new Vector2(1f, 1f);
        for (Transform transform = ((!inclSelfScale) ? go.transform.parent : go.transform); transform; transform = transform.parent)
        {
            result.x *= transform.localScale.x;
            result.y *= transform.localScale.y;
        }
        return result;
    }

    public void ContentsChanged()
    {
        // Only sets flags; the rebuild happens in the next LateUpdate, so several changes in one
        // frame cost a single rebuild.
        changedContents = true;
        if (autoAdjustToContentsAfterChanges)
        {
            setAutoAdjustToContents = true;
        }
    }

    public void SetKeepMinOrgScrollSize(bool s)
    {
        keepMinOrgScrollSize = s;
    }

    /// <summary>
    /// Schedules a resize to contents for the next LateUpdate. With adjustAfterChanges true, later
    /// ContentsChanged calls resize again as well.
    /// </summary>
    public void AutoAdjustToContents(bool adjustAfterChanges = true)
    {
        autoAdjustToContentsAfterChanges = adjustAfterChanges;
        setAutoAdjustToContents = true;
    }

    public void ResetPosition()
    {
        Vector3 localPosition = container.transform.localPosition;
        // scrollMargin.min is the top-left limit: the most negative y shows the top of the
        // content.
        localPosition.x = scrollMargin.min.x;
        localPosition.y = scrollMargin.min.y;
        container.transform.localPosition = localPosition;
        UpdateScroll();
    }

    public void FreezeScroll(bool freeze)
    {
        freezeScroll = freeze;
    }

    public bool HaveClippedContents()
    {
        // The 0.001 tolerance lets near-zero overflow from float error count as no overflow.
        if (scrollMargin.size.x > 0.001f || scrollMargin.size.y > 0.001f)
        {
            return true;
        }
        return false;
    }

    public bool HaveClippedContentsX()
    {
        if (scrollMargin.size.x > 0.001f)
        {
            return true;
        }
        return false;
    }

    public bool HaveClippedContentsY()
    {
        if (scrollMargin.size.y > 0.001f)
        {
            return true;
        }
        return false;
    }

    public bool IsScreenPointInBounds(Vector2 point)
    {
        // This tests the screen point against clipArea only when useBoundary is set.
        if (useBoundary && !IsScreenPointInClipArea(point))
        {
            return false;
        }
        return true;
    }

    public void ScrollOffset(float x, float y)
    {
        Scroll(x, y);
    }

    public void ScrollTo(float x, float y)
    {
        Vector3 localPosition = container.transform.localPosition;
        // Converts the absolute target into a relative offset, so the result is scrollMargin.min +
        // (x, y), clamped by Scroll. Example: min.y -0.5, current y 2, y 3 gives offset 0 and
        // keeps y at 2.5.
        float offsetX = scrollMargin.min.x - localPosition.x + x;
        float offsetY = scrollMargin.min.y - localPosition.y + y;
        Scroll(offsetX, offsetY);
    }

    public bool ScrollTo(int listIdx)
    {
        // Places the child's local position relative to the scroll minimum, offset by half the
        // scroll size. Example: child at (0,-3) with scrollSize (5,5) gives the target (-2.5, 0.5)
        // from the minimum, then clamped.
        Transform child = container.transform.GetChild(listIdx);
        if (child == null)
        {
            return false;
        }
        Vector2 targetPos = -child.localPosition;
        targetPos -= scrollSize * 0.5f;
        ScrollTo(targetPos.x, targetPos.y);
        return true;
    }

    public void ScrollToTop()
    {
        Vector3 localPosition = container.transform.localPosition;
        // The minimum y shows the top of the content, so scrolling there reveals the top.
        float y = scrollMargin.min.y - localPosition.y;
        Scroll(0f, y);
    }

    public void ScrollToBottom()
    {
        Vector3 localPosition = container.transform.localPosition;
        // The maximum y moves the container highest and so shows the bottom of the content.
        float y = scrollMargin.max.y - localPosition.y;
        Scroll(0f, y);
    }

    public bool IsScrolledToBottom()
    {
        Vector3 localPosition = container.transform.localPosition;
        // Uses a fixed 0.1 local-unit tolerance against the bottom limit.
        if (Mathf.Abs(scrollMargin.max.y - localPosition.y) < 0.1f)
        {
            return true;
        }
        return false;
    }

    public bool IsScrolledToY(float y, float margin = 0.1f)
    {
        Vector3 localPosition = container.transform.localPosition;
        // y is measured from the top limit, matching ScrollTo(x, y).
        if (Mathf.Abs(scrollMargin.min.y + y - localPosition.y) < margin)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scrolls the least distance needed to bring a world position to the nearest edge of the
    /// visible rectangle, and only on axes that overflow. Example: visible y -5..0 and pos.y -7
    /// give offset 2, so the container moves up 2 / scale.y local units and pos ends on the bottom
    /// edge.
    /// </summary>
    public void EnsureVisible(Vector3 pos)
    {
        Vector2 scale = Scale();
        Gizmos.color = Color.cyan;
        Vector3 center = base.transform.position - new Vector3(0f, scale.y * scrollSize.y * 0.5f, 0f);
        Vector3 size = new Vector3(scale.x * scrollSize.x, scale.y * scrollSize.y, 0f);
        Vector3 visibleMin = center - size / 2f;
        Vector3 visibleMax = center + size / 2f;
        Vector2 offset = Vector2.zero;
        if (scrollMargin.size.x > 0.001f)
        {
            if (pos.x < visibleMin.x)
            {
                offset.x = visibleMin.x - pos.x;
            }
            else if (pos.x > visibleMax.x)
            {
                offset.x = visibleMax.x - pos.x;
            }
        }
        if (scrollMargin.size.y > 0.001f)
        {
            if (pos.y < visibleMin.y)
            {
                offset.y = visibleMin.y - pos.y;
            }
            else if (pos.y > visibleMax.y)
            {
                offset.y = visibleMax.y - pos.y;
            }
        }
        if (offset.x != 0f || offset.y != 0f)
        {
            // The offsets are in world units; dividing by the parent scale turns them into
            // container local units.
            Scroll(offset.x / scale.x, offset.y / scale.y);
        }
    }

    public bool IsClippedOutChild(GameObject go)
    {
        if (GetClippedOutChildIdx(go) >= 0)
        {
            return true;
        }
        return false;
    }

    public static MUI_ClippedScroll GetActiveScroll(Vector2 atPoint)
    {
        // Searches from newest to oldest, so the most recently enabled scroll that overflows and
        // contains the point wins when scrolls overlap.
        for (int i = enabledScrolls.Count - 1; i >= 0; i--)
        {
            if (enabledScrolls[i].HaveClippedContents() && enabledScrolls[i].IsScreenPointInBounds(atPoint))
            {
                return enabledScrolls[i];
            }
        }
        return null;
    }

    public static bool IsAnyScrollingInBoundary()
    {
        return scrollingInBoundary;
    }

    private void Update()
    {
        // A resolution change moves the camera's bottom edge in world space, so the background fit
        // and the clip data must both be rebuilt.
        if (lastScreenSizeChecksum != MUI_Screen.width + (MUI_Screen.height << 16))
        {
            lastScreenSizeChecksum = MUI_Screen.width + (MUI_Screen.height << 16);
            if (clipBkgToScreen != null)
            {
                doClipBkgToScreen = true;
            }
            changedContents = true;
        }
        // Dragging is handled before the wheel, and both clamp through Scroll.
        StepDrag();
        StepMouseWheel();
    }

    private void LateUpdate()
    {
        Vector2 oldScrollSize = scrollSize;
        // AdjustScrollSizeToContents zeroes the container position, so the position is saved first
        // for restoring.
        Vector3 oldContainerPos = container.transform.localPosition;
        bool updated = false;
        // The order matters: a resize changes scrollSize and the background, the background fit
        // may shrink scrollSize again, and only then are the clip area and limits rebuilt from the
        // final size.
        if (setAutoAdjustToContents)
        {
            updated = true;
            setAutoAdjustToContents = false;
            AdjustScrollSizeToContents();
            changedContents = true;
            doClipBkgToScreen = true;
        }
        if (doClipBkgToScreen)
        {
            updated = true;
            doClipBkgToScreen = false;
            ClipBkgToScreen();
        }
        if (changedContents)
        {
            updated = true;
            changedContents = false;
            UpdateAfterChanged();
        }
        // If the steps above changed the height by less than 0.1, the user's scroll position is
        // put back and clamped to the new limits. If the height changed more, the container keeps
        // the position those steps left it at.
        if (updated && (oldScrollSize - scrollSize).magnitude < 0.1f)
        {
            container.transform.localPosition = oldContainerPos;
            UpdateScroll();
        }
        // The reset runs last so it uses the limits just rebuilt above.
        if (resetScrollPos)
        {
            resetScrollPos = false;
            ResetPosition();
        }
    }

    /// <summary>
    /// Shrinks the background's y scale so its bottom stays clipScreenBottomMargin above the
    /// camera's lower edge, or grows it back toward its captured original, and shrinks scrollSize.y
    /// and the vertical bar to match. It needs an orthographic camera from MUI_Input.
    /// </summary>
    private void ClipBkgToScreen()
    {
        if (!(clipBkgToScreen == null) && !(MUI_Input.GetCamera() == null))
        {
            if (clipBkgOrgSizeY <= 0f)
            {
                clipBkgOrgSizeY = clipBkgToScreen.transform.localScale.y;
            }
            Renderer bkgRenderer = clipBkgToScreen.GetComponent<Renderer>();
            if (!(bkgRenderer == null) && !(bkgRenderer.bounds.size.y <= 0f))
            {
                float screenBottomY = MUI_Input.GetCamera().transform.position.y - MUI_Input.GetCamera().orthographicSize + clipScreenBottomMargin;
                // Runs when the bottom is below the limit, or when the background is smaller than
                // its original and may grow back.
                if (!(bkgRenderer.bounds.min.y >= screenBottomY) || !(clipBkgToScreen.transform.localScale.y >= clipBkgOrgSizeY))
                {
                    Vector3 localScale = clipBkgToScreen.transform.localScale;
                    // Fraction of the current height that would end at the limit, capped so the
                    // scale never exceeds the original. Example: bounds from 2 down to -4 with the
                    // limit at -2 give 4/6; a local scale of 6 then becomes 4 and offsetY is 1.
                    float scaleFactor = (bkgRenderer.bounds.max.y - screenBottomY) / bkgRenderer.bounds.size.y;
                    scaleFactor = Mathf.Min(scaleFactor, clipBkgOrgSizeY / localScale.y);
                    localScale.y *= scaleFactor;
                    Vector3 localPosition = clipBkgToScreen.transform.localPosition;
                    // The background moves up by half its scale change, the same amount the scroll
                    // height and bars are shifted below.
                    float offsetY = (clipBkgToScreen.transform.localScale.y - localScale.y) / 2f;
                    localPosition.y += offsetY;
                    clipBkgToScreen.transform.localPosition = localPosition;
                    clipBkgToScreen.transform.localScale = localScale;
                    clipBkgToScreen.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
                    // Shrinks scrollSize.y by exactly twice offsetY, the same amount as the
                    // background scale change. Recomputing offsetY from that factor gives back the
                    // same value. Example: height 6 with offsetY 1 becomes 4, so the vertical bar
                    // is scaled by 4/6 and raised 1.
                    scaleFactor = (scrollSize.y - offsetY * 2f) / scrollSize.y;
                    offsetY = (scrollSize.y - scrollSize.y * scaleFactor) / 2f;
                    if (scrollbarHorz != null)
                    {
                        localPosition = scrollbarHorz.transform.localPosition;
                        localPosition.y += offsetY;
                        scrollbarHorz.transform.localPosition = localPosition;
                    }
                    scrollSize.y *= scaleFactor;
                    if (scrollbarVert != null)
                    {
                        localScale = scrollbarVert.transform.localScale;
                        localScale.y *= scaleFactor;
                        scrollbarVert.transform.localScale = localScale;
                        scrollbarVert_scale *= scaleFactor;
                        localPosition = scrollbarVert.transform.localPosition;
                        localPosition.y += offsetY;
                        scrollbarVert.transform.localPosition = localPosition;
                    }
                    // The clip area and scroll limits depend on scrollSize, so they are rebuilt in
                    // the same LateUpdate.
                    changedContents = true;
                }
            }
        }
    }

    /// <summary>
    /// Puts scrollSize.y back to the Awake value and resizes the vertical bar and background by the
    /// same rule as AdjustScrollSizeToContents. It only sets state; the clip area and limits are
    /// rebuilt the next time contents are marked changed.
    /// </summary>
    public void RestoreOrgScrollSize()
    {
        if (!awakeCalled)
        {
            // Before Awake no original exists yet, so the current size becomes the original and
            // the height is unchanged.
            scrollSizeOrg = scrollSize;
        }
        Vector2 newScrollSize = scrollSize;
        newScrollSize.y = scrollSizeOrg.y;
        float offsetY = (scrollSize.y - newScrollSize.y) / 2f;
        float scaleFactor = newScrollSize.y / scrollSize.y;
        Vector3 localPosition;
        if (scrollbarVert != null)
        {
            Vector3 localScale = scrollbarVert.transform.localScale;
            localScale.y *= scaleFactor;
            scrollbarVert.transform.localScale = localScale;
            scrollbarVert_scale *= scaleFactor;
            localPosition = scrollbarVert.transform.localPosition;
            localPosition.y += offsetY;
            scrollbarVert.transform.localPosition = localPosition;
        }
        Vector3 localScale2 = clipBkgToScreen.transform.localScale;
        localScale2.y += newScrollSize.y - scrollSize.y;
        clipBkgToScreen.transform.localScale = localScale2;
        localPosition = clipBkgToScreen.transform.localPosition;
        localPosition.y += offsetY;
        clipBkgToScreen.transform.localPosition = localPosition;
        clipBkgToScreen.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
        // Forces ClipBkgToScreen to capture the background's original height again at its new
        // size.
        clipBkgOrgSizeY = 0f;
        scrollSize = newScrollSize;
    }

    /// <summary>
    /// Sets scrollSize.y to the height of the contents, including boundsMarginY, with a minimum of
    /// 1 local unit. The bars and background are moved by half the change and the background scale
    /// changes by the full change. Example: height 5 and contents 7 units tall at scale 1 give
    /// offsetY -1, bar scale ×1.4 and background scale +2.
    /// </summary>
    private void AdjustScrollSizeToContents()
    {
        if (clipBkgToScreen == null)
        {
            return;
        }
        Vector3 localPosition = container.transform.localPosition;
        localPosition.x = 0f;
        localPosition.y = 0f;
        // Measuring with the container at its origin gives the contents' full extent no matter
        // where it is scrolled to.
        container.transform.localPosition = localPosition;
        Vector2 scale = Scale();
        Bounds mergedBounds = default(Bounds);
        // This also writes the old clipArea into the materials; the next UpdateAfterChanged writes
        // the new one.
        UpdateMaterials(container, ref mergedBounds);
        mergedBounds.min -= new Vector3(0f, boundsMarginY, 0f);
        Vector2 newScrollSize = scrollSize;
        newScrollSize.y = Mathf.Max(1f, mergedBounds.size.y / scale.y);
        if (keepMinOrgScrollSize)
        {
            newScrollSize.y = Mathf.Max(newScrollSize.y, scrollSizeOrg.y);
        }
        float offsetY = (scrollSize.y - newScrollSize.y) / 2f;
        float scaleFactor = newScrollSize.y / scrollSize.y;
        Vector3 localPosition2;
        if (scrollbarHorz != null)
        {
            localPosition2 = scrollbarHorz.transform.localPosition;
            localPosition2.y += offsetY;
            scrollbarHorz.transform.localPosition = localPosition2;
        }
        if (scrollbarVert != null)
        {
            Vector3 localScale = scrollbarVert.transform.localScale;
            localScale.y *= scaleFactor;
            scrollbarVert.transform.localScale = localScale;
            scrollbarVert_scale *= scaleFactor;
            localPosition2 = scrollbarVert.transform.localPosition;
            localPosition2.y += offsetY;
            scrollbarVert.transform.localPosition = localPosition2;
        }
        Vector3 localScale2 = clipBkgToScreen.transform.localScale;
        localScale2.y += newScrollSize.y - scrollSize.y;
        clipBkgToScreen.transform.localScale = localScale2;
        localPosition2 = clipBkgToScreen.transform.localPosition;
        localPosition2.y += offsetY;
        clipBkgToScreen.transform.localPosition = localPosition2;
        clipBkgToScreen.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
        clipBkgOrgSizeY = 0f;
        scrollSize = newScrollSize;
    }

    /// <summary>
    /// Walks the hierarchy depth-first. Each renderer not marked MUI_ClippedScroll_DontClip gets a
    /// clip-capable material and the current clipArea, and the bounds of every active renderer are
    /// merged into mergedBounds.
    /// </summary>
    private void UpdateMaterials(GameObject go, ref Bounds mergedBounds)
    {
        Renderer goRenderer = go.GetComponent<Renderer>();
        if (goRenderer != null)
        {
            if (goRenderer.material != null && go.GetComponent<MUI_ClippedScroll_DontClip>() == null)
            {
                // A material without _ClipMinX is replaced by its clipped variant. TextMesh
                // objects are looked up by font reference and all others by material name with the
                // instance suffix stripped, ignoring case.
                if (!goRenderer.material.HasProperty("_ClipMinX") && clippedMaterials != null)
                {
                    TextMesh textMesh = go.GetComponent<TextMesh>();
                    if (textMesh != null)
                    {
                        int fontIdx = 0;
                        while (fontIdx < clippedMaterials.fonts.Length)
                        {
                            if (clippedMaterials.fonts[fontIdx].font == textMesh.font)
                            {
                                goRenderer.material = clippedMaterials.fonts[fontIdx].materialClipped;
                                break;
                            }
                            fontIdx++;
                        }
                        // When no entry matched, the renderer keeps its unclipped material and an
                        // error is logged, but the clip values below are still set.
                        if (fontIdx >= clippedMaterials.fonts.Length)
                        {
                            Debug.LogError(go.name + " - font " + textMesh.font.name + " not found in ClippedMaterials/fonts prefab");
                        }
                    }
                    else
                    {
                        int materialIdx = 0;
                        while (materialIdx < clippedMaterials.materials.Length)
                        {
                            if (string.Equals(clippedMaterials.materials[materialIdx].materialOrg.name, goRenderer.material.name.Replace(" (Instance)", ""), StringComparison.OrdinalIgnoreCase))
                            {
                                goRenderer.material = clippedMaterials.materials[materialIdx].materialClipped;
                                break;
                            }
                            materialIdx++;
                        }
                        if (materialIdx >= clippedMaterials.materials.Length)
                        {
                            Debug.LogError(go.name + " - material " + goRenderer.material.name + " not found in ClippedMaterials/materials prefab");
                        }
                    }
                }
                goRenderer.material.SetFloat("_ClipMinX", clipArea.min.x);
                goRenderer.material.SetFloat("_ClipMaxX", clipArea.max.x);
                goRenderer.material.SetFloat("_ClipMinY", clipArea.min.y);
                goRenderer.material.SetFloat("_ClipMaxY", clipArea.max.y);
            }
            if (go.activeInHierarchy && (goRenderer.bounds.size.x > 0f || goRenderer.bounds.size.y > 0f))
            {
                // A zero-size mergedBounds counts as empty, so the first real bounds replace it
                // instead of being merged with the origin.
                if (mergedBounds.size.x > 0f || mergedBounds.size.y > 0f)
                {
                    mergedBounds.Encapsulate(goRenderer.bounds);
                }
                else
                {
                    mergedBounds = goRenderer.bounds;
                }
            }
        }
        foreach (Transform item in go.transform)
        {
            UpdateMaterials(item.gameObject, ref mergedBounds);
        }
    }

    /// <summary>
    /// Returns the collider's size and centre as first seen, adding an entry on the first call. The
    /// cached bounds centre is stored relative to the object's position, so it can be placed again
    /// at wherever the object has moved.
    /// </summary>
    private BoxColliderInfo GetBoxColliderOrgSize(BoxCollider box)
    {
        for (int i = 0; i < boxCollidersOrgSize.Count; i++)
        {
            if (box == boxCollidersOrgSize[i].box)
            {
                return boxCollidersOrgSize[i];
            }
        }
        BoxColliderInfo boxColliderInfo = new BoxColliderInfo();
        boxColliderInfo.box = box;
        boxColliderInfo.center = box.center;
        boxColliderInfo.size = box.size;
        boxColliderInfo.bounds = box.bounds;
        boxColliderInfo.bounds.center = boxColliderInfo.bounds.center - box.gameObject.transform.position;
        boxCollidersOrgSize.Add(boxColliderInfo);
        return boxColliderInfo;
    }

    /// <summary>
    /// Recursively sets each box collider for the current clip area. Wholly outside: disabled and
    /// recorded. Wholly inside: restored to its cached size. Partly inside: cut to the overlap.
    /// Other collider types are only logged.
    /// </summary>
    private void UpdateColliders(GameObject go)
    {
        bool ignoreColliders = false;
        if (ignoreCollidersOfSubobjects != null)
        {
            for (int i = 0; i < ignoreCollidersOfSubobjects.Length; i++)
            {
                if (!(ignoreCollidersOfSubobjects[i] == null) && (ignoreCollidersOfSubobjects[i] == go || go.transform.IsChildOf(ignoreCollidersOfSubobjects[i].transform)))
                {
                    ignoreColliders = true;
                    break;
                }
            }
        }
        Collider[] colliders = go.GetComponents<Collider>();
        if (colliders != null && !ignoreColliders)
        {
            for (int j = 0; j < colliders.Length; j++)
            {
                if (!(colliders[j] is BoxCollider))
                {
                    Debug.LogError("Error - " + go.name + " - collider inside ClippedScroll must be BoxCollider");
                    continue;
                }
                BoxCollider boxCollider = colliders[j] as BoxCollider;
                BoxColliderInfo boxColliderOrgSize = GetBoxColliderOrgSize(boxCollider);
                Vector2 scale = Scale(go, true);
                Bounds bounds = boxColliderOrgSize.bounds;
                // Uses the cached world extent moved to the object's current position, so repeated
                // trimming never shrinks the collider further.
                bounds.center = go.transform.position + boxColliderOrgSize.bounds.center;
                if (bounds.max.x < clipArea.min.x || bounds.min.x > clipArea.max.x || bounds.max.y < clipArea.min.y || bounds.min.y > clipArea.max.y)
                {
                    boxCollider.enabled = false;
                    if (!IsClippedOutChild(go))
                    {
                        clippedOutChilds.Add(go);
                    }
                    continue;
                }
                Renderer goRenderer = go.GetComponent<Renderer>();
                MUI_click_Effect clickEffect = go.GetComponent<MUI_click_Effect>();
                // Objects whose renderer or click effect is disabled are left as they are: not
                // enabled, not trimmed, and not removed from clippedOutChilds.
                if (goRenderer != null && !goRenderer.enabled)
                {
                    continue;
                }
                if (clickEffect != null && clickEffect.IsDisabled())
                {
                    continue;
                }
                boxCollider.enabled = true;
                int clippedOutChildIdx = GetClippedOutChildIdx(go);
                if (clippedOutChildIdx >= 0)
                {
                    clippedOutChilds.RemoveAt(clippedOutChildIdx);
                }
                if (bounds.min.x >= clipArea.min.x && bounds.max.x <= clipArea.max.x && bounds.min.y >= clipArea.min.y && bounds.max.y <= clipArea.max.y)
                {
                    boxCollider.center = boxColliderOrgSize.center;
                    boxCollider.size = boxColliderOrgSize.size;
                    continue;
                }
                // Cuts the world rectangle to the clip area, then converts it to collider-local
                // units. Example: collider x -1..3, clip x -2..2, object at 0, scale 1 give min -1
                // and max 2, so centre 0.5 and size 3.
                float minX = (Mathf.Max(bounds.min.x, clipArea.min.x) - go.transform.position.x) / scale.x;
                float maxX = (Mathf.Min(bounds.max.x, clipArea.max.x) - go.transform.position.x) / scale.x;
                float minY = (Mathf.Max(bounds.min.y, clipArea.min.y) - go.transform.position.y) / scale.y;
                float maxY = (Mathf.Min(bounds.max.y, clipArea.max.y) - go.transform.position.y) / scale.y;
                boxCollider.center = new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, boxCollider.center.z);
                boxCollider.size = new Vector3(maxX - minX, maxY - minY, boxCollider.size.z);
            }
        }
        foreach (Transform item in go.transform)
        {
            UpdateColliders(item.gameObject);
        }
    }

    private int GetClippedOutChildIdx(GameObject go)
    {
        for (int i = 0; i < clippedOutChilds.Count; i++)
        {
            if (clippedOutChilds[i] == go)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Rebuilds clipArea, pushes it into the materials, measures the contents relative to an
    /// unscrolled container, and turns any overflow into container limits and scrollbar lengths. An
    /// axis that has no scrollbar object never gets scroll limits.
    /// </summary>
    private void UpdateAfterChanged()
    {
        Vector2 scale = Scale();
        clipArea.size = scale * scrollSize;
        clipArea.center = base.transform.position - new Vector3(0f, clipArea.size.y / 2f, 0f);
        Bounds mergedBounds = default(Bounds);
        UpdateMaterials(container, ref mergedBounds);
        if (mergedBounds.size.x > clipArea.size.x)
        {
            mergedBounds.min += new Vector3(0f, boundsMarginX, 0f);
        }
        if (mergedBounds.size.y > clipArea.size.y)
        {
            // Extends the bottom of tall contents by boundsMarginY.
            mergedBounds.min -= new Vector3(0f, boundsMarginY, 0f);
        }
        if (mergedBounds.size.x > 0f || mergedBounds.size.y > 0f)
        {
            // Removes the current scroll offset (local position × scale) so the bounds are those
            // of an unscrolled container.
            mergedBounds.center -= new Vector3(container.transform.localPosition.x * scale.x, container.transform.localPosition.y * scale.y, 0f);
        }
        Vector3 marginMin = Vector3.zero;
        Vector3 marginMax = Vector3.zero;
        Vector3 localScale;
        if (mergedBounds.size.x > clipArea.size.x && scrollbarHorz != null)
        {
            if (mergedBounds.max.x > clipArea.max.x)
            {
                // A negative lower limit equal to the overflow on the max side.
                marginMin.x = (0f - (mergedBounds.max.x - clipArea.max.x)) / scale.x;
            }
            else
            {
                marginMin.x = 0f;
            }
            marginMin.x = Mathf.Min(marginMin.x, 0f);
            if (mergedBounds.min.x < clipArea.min.x)
            {
                marginMax.x = (clipArea.min.x - mergedBounds.min.x) / scale.x;
            }
            else
            {
                marginMax.x = 0f;
            }
            marginMax.x = Mathf.Max(marginMax.x, 0f);
            localScale = scrollbarHorz.transform.localScale;
            localScale.x = scrollbarHorz_scale.x * Mathf.Max(clipArea.size.x / mergedBounds.size.x, minScrollbarSize);
            scrollbarHorz.transform.localScale = localScale;
            scrollbarHorz.SetActive(true);
            scrollbarHorz.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            marginMin.x = 0f;
            marginMax.x = 0f;
            if (scrollbarHorz != null)
            {
                scrollbarHorz.SetActive(false);
            }
        }
        // Example: clip y -5..0 and contents y -12..0.5 at scale 1 give limits -0.5..7. At -0.5
        // the top of the contents lines up with the top edge, and at 7 the bottom lines up with
        // the bottom edge. The bar length is 5/12.5 = 0.4 of the track.
        if (mergedBounds.size.y > clipArea.size.y && scrollbarVert != null)
        {
            if (mergedBounds.max.y > clipArea.max.y)
            {
                marginMin.y = (0f - (mergedBounds.max.y - clipArea.max.y)) / scale.y;
            }
            else
            {
                marginMin.y = 0f;
            }
            marginMin.y = Mathf.Min(marginMin.y, 0f);
            if (mergedBounds.min.y < clipArea.min.y)
            {
                marginMax.y = (clipArea.min.y - mergedBounds.min.y) / scale.y;
            }
            else
            {
                marginMax.y = 0f;
            }
            marginMax.y = Mathf.Max(marginMax.y, 0f);
            localScale = scrollbarVert.transform.localScale;
            localScale.y = scrollbarVert_scale.y * Mathf.Max(clipArea.size.y / mergedBounds.size.y, minScrollbarSize);
            scrollbarVert.transform.localScale = localScale;
            scrollbarVert.SetActive(true);
            scrollbarVert.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            marginMin.y = 0f;
            marginMax.y = 0f;
            if (scrollbarVert != null)
            {
                scrollbarVert.SetActive(false);
            }
        }
        scrollMargin.min = marginMin;
        scrollMargin.max = marginMax;
        UpdateScroll();
    }

    /// <summary>
    /// Clamps the container, places each active bar along its track, then syncs physics and
    /// refreshes the colliders. Every position change in this class ends here.
    /// </summary>
    private void UpdateScroll()
    {
        Vector3 localPosition = container.transform.localPosition;
        localPosition.x = Mathf.Clamp(localPosition.x, scrollMargin.min.x, scrollMargin.max.x);
        localPosition.y = Mathf.Clamp(localPosition.y, scrollMargin.min.y, scrollMargin.max.y);
        container.transform.localPosition = localPosition;
        if (scrollbarHorz != null && scrollbarHorz.activeSelf && scrollMargin.size.x > 0f)
        {
            Vector3 localPosition2 = scrollbarHorz.transform.localPosition;
            // t = (x - min.x) / size.x maps to (0.5 - t) × (1 - barFraction) × scrollSize.x.
            // Example: width 10 and bar fraction 0.4 put the bar at +3 for t=0 and -3 for t=1.
            localPosition2.x = (0.5f - (localPosition.x - scrollMargin.min.x) / scrollMargin.size.x) * (1f - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
            scrollbarHorz.transform.localPosition = localPosition2;
        }
        if (scrollbarVert != null && scrollbarVert.activeSelf && scrollMargin.size.y > 0f)
        {
            Vector3 localPosition3 = scrollbarVert.transform.localPosition;
            // The track is centred half the height below the pivot. Example: height 8 and fraction
            // 0.25 give -1 at t=0 and -7 at t=1, so the 2-unit bar runs from the top edge to the
            // bottom edge.
            localPosition3.y = (-0.5f + (0.5f - (localPosition.y - scrollMargin.min.y) / scrollMargin.size.y) * (1f - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y)) * scrollSize.y;
            scrollbarVert.transform.localPosition = localPosition3;
        }
        // Applies the moved transforms to physics, so the collider bounds read in UpdateColliders
        // reflect the container's new position.
        Physics.SyncTransforms();
        UpdateColliders(container);
    }

    /// <summary>
    /// Offsets are in container local units; the result is clamped to the limits.
    /// </summary>
    private void Scroll(float x, float y)
    {
        Vector3 localPosition = container.transform.localPosition;
        localPosition.x = Mathf.Clamp(localPosition.x + x, scrollMargin.min.x, scrollMargin.max.x);
        localPosition.y = Mathf.Clamp(localPosition.y + y, scrollMargin.min.y, scrollMargin.max.y);
        container.transform.localPosition = localPosition;
        UpdateScroll();
    }

    private bool IsScreenPointInClipArea(Vector3 p)
    {
        if (MUI_Input.GetCamera() == null)
        {
            return false;
        }
        // Maps a pixel to world space for an orthographic camera. Example: 1600×900 with size 4.5
        // puts pixel x 1200 at camera x + 0.25 × 9 × 16/9 = camera x + 4.
        Vector3 worldPoint = new Vector3(MUI_Input.GetCamera().transform.position.x + (p.x / Screen.width - 0.5f) * MUI_Input.GetCamera().orthographicSize * 2f * Screen.width / Screen.height, MUI_Input.GetCamera().transform.position.y + (p.y / Screen.height - 0.5f) * MUI_Input.GetCamera().orthographicSize * 2f, 0f);
        if (worldPoint.x < clipArea.min.x || worldPoint.x > clipArea.max.x || worldPoint.y < clipArea.min.y || worldPoint.y > clipArea.max.y)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Records a press or release on one of this scroll's bars; bars that belong to other scrolls
    /// are ignored.
    /// </summary>
    public void OnScrollBarDown(MUI_ClippedScroll_Bar bar, bool down)
    {
        if (bar != null && bar.gameObject == scrollbarVert)
        {
            scrollbarVertDown = down;
        }
        if (bar != null && bar.gameObject == scrollbarHorz)
        {
            scrollbarHorzDown = down;
        }
    }

    /// <summary>
    /// While a drag lasts: checks the start point against the bounds once, picks a bar drag or a
    /// content drag, and converts each frame's pixel delta into local units. When there is no drag,
    /// the scroll is frozen, nothing overflows or there is no camera, all drag state is reset.
    /// </summary>
    private void StepDrag()
    {
        if (!MUI_Input.drag || freezeScroll || ((scrollMargin.size.x <= 0f && scrollMargin.size.y <= 0f) || MUI_Input.GetCamera() == null))
        {
            dragging = false;
            blockDragOutsideBounds = false;
            dragScrollbarVert = false;
            dragScrollbarHorz = false;
            if (thisScrollingInBoundary)
            {
                thisScrollingInBoundary = false;
                scrollingInBoundary = false;
            }
        }
        else
        {
            if (!dragging)
            {
                if (blockDragOutsideBounds)
                {
                    return;
                }
                if (!IsScreenPointInBounds(MUI_Input.dragStart))
                {
                    blockDragOutsideBounds = true;
                    return;
                }
                dragging = true;
                if (scrollbarVertDown)
                {
                    scrollbarVertDown = false;
                    dragScrollbarVert = true;
                    dragScrollbarHorz = false;
                }
                else if (scrollbarHorzDown)
                {
                    scrollbarHorzDown = false;
                    dragScrollbarHorz = true;
                    dragScrollbarVert = false;
                }
                else
                {
                    dragScrollbarVert = false;
                    dragScrollbarHorz = false;
                }
            }
            // Pixels become world units via the ortho height, then local units via the parent
            // scale. Example: screen height 1000 and ortho size 5 make 100 px equal 1 world unit,
            // or 0.5 local units at parent scale 2.
            Vector2 dragDelta = MUI_Input.vDrag / Screen.height * MUI_Input.GetCamera().orthographicSize * 2f / Scale();
            if (dragScrollbarHorz && scrollbarHorz != null)
            {
                Vector3 localPosition = scrollbarHorz.transform.localPosition;
                float barMaxX = 0.5f * (1f - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
                float barMinX = (0f - 0.5f) * (1f - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
                localPosition.x = Mathf.Clamp(localPosition.x + dragDelta.x, barMinX, barMaxX);
                scrollbarHorz.transform.localPosition = localPosition;
                Vector3 localPosition2 = container.transform.localPosition;
                // Reverses the bar placement in UpdateScroll to get t from the bar position; the
                // 1E-05 floor avoids dividing by zero when the bar fills its track.
                localPosition2.x = scrollMargin.min.x - (localPosition.x / Mathf.Max((1f - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x, 1E-05f) - 0.5f) * scrollMargin.size.x;
                container.transform.localPosition = localPosition2;
                UpdateScroll();
                return;
            }
            if (dragScrollbarVert && scrollbarVert != null)
            {
                Vector3 localPosition3 = scrollbarVert.transform.localPosition;
                float barMaxY = (-0.5f + 0.5f * (1f - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y)) * scrollSize.y;
                float barMinY = (-0.5f + -0.5f * (1f - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y)) * scrollSize.y;
                localPosition3.y = Mathf.Clamp(localPosition3.y + dragDelta.y, barMinY, barMaxY);
                scrollbarVert.transform.localPosition = localPosition3;
                Vector3 localPosition4 = container.transform.localPosition;
                // Reverses the vertical placement in UpdateScroll: (barY / height + 0.5) / (1 -
                // fraction) equals 0.5 - t, so the container ends at min.y + t × size.y.
                localPosition4.y = scrollMargin.min.y + (0.5f - (localPosition3.y / Mathf.Max(scrollSize.y, 1E-05f) + 0.5f) / (1f - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y)) * scrollMargin.size.y;
                container.transform.localPosition = localPosition4;
                UpdateScroll();
                return;
            }
            // Axes without overflow ignore drag motion.
            if (scrollMargin.size.x <= 0f)
            {
                dragDelta.x = 0f;
            }
            if (scrollMargin.size.y <= 0f)
            {
                dragDelta.y = 0f;
            }
            Scroll(dragDelta.x, dragDelta.y);
            // The shared flag is raised only when this scroll actually has overflowing content.
            if (HaveClippedContents() && !scrollingInBoundary)
            {
                thisScrollingInBoundary = true;
                scrollingInBoundary = true;
            }
        }
    }

    private void StepMouseWheel()
    {
        // Axis values below 0.1 in magnitude are ignored. Each unit of the axis moves the
        // container 5 local units.
        float axis = Input.GetAxis("Mouse ScrollWheel");
        if (!(Mathf.Abs(axis) < 0.1f) && !freezeScroll && IsScreenPointInBounds(Input.mousePosition))
        {
            // Vertical scrolling has priority. A positive axis moves the container down, toward
            // the top of the content; the wheel drives the x axis only when nothing overflows
            // vertically.
            if (scrollMargin.size.y > 0f)
            {
                Scroll(0f, (0f - axis) * mouseWheelSpeed);
            }
            else if (scrollMargin.size.x > 0f)
            {
                Scroll(axis * mouseWheelSpeed, 0f);
            }
        }
    }

    /// <summary>
    /// Also resets the scrollbar base scales, so bar fractions are measured against the new track
    /// lengths. The clip area itself is rebuilt only on the next UpdateAfterChanged.
    /// </summary>
    public void SetSize(Vector2 size)
    {
        scrollSize = size;
        if (scrollbarVert != null)
        {
            scrollbarVert_scale = scrollbarVert.transform.localScale;
            scrollbarVert_scale.y = scrollSize.y;
        }
        if (scrollbarHorz != null)
        {
            scrollbarHorz_scale = scrollbarHorz.transform.localScale;
            scrollbarHorz_scale.x = scrollSize.x;
        }
    }

    /// <summary>
    /// Cached original collider data: centre and size in local units, and world bounds with the
    /// centre stored relative to the object's position.
    /// </summary>
    protected class BoxColliderInfo
    {
        public BoxCollider box;

        public Vector3 center;

        public Vector3 size;

        public Bounds bounds;
    }
}
