using System;
using System.Collections.Generic;
using UnityEngine;

public class MUI_ClippedScroll : MonoBehaviour
{
    public Vector2 scrollSize = new Vector2(5f, 5f);

    public bool useBoundary;

    public float clipScreenBottomMargin = 0.2f;

    public float boundsMarginY = 0.1f;

    public GameObject container;

    public GameObject scrollbarVert;

    public GameObject scrollbarHorz;

    public GameObject clipBkgToScreen;

    public bool resetScrollPositionOnEnable;

    public bool autoAdjustToContents;

    public bool keepMinOrgScrollSize;

    public GameObject[] ignoreCollidersOfSubobjects;

    private bool awakeCalled;

    protected Bounds clipArea;

    protected Bounds scrollMargin;

    protected Vector3 scrollbarVert_scale;

    protected Vector3 scrollbarHorz_scale;

    protected bool scrollbarVertDown;

    protected bool scrollbarHorzDown;

    protected bool dragScrollbarVert;

    protected bool dragScrollbarHorz;

    protected bool dragging;

    protected bool blockDragOutsideBounds;

    protected Vector2 scrollSizeOrg;

    protected float clipBkgOrgSizeY;

    protected bool doClipBkgToScreen;

    protected int lastScreenSizeChecksum;

    protected bool changedContents = true;

    protected bool autoAdjustToContentsAfterChanges;

    protected bool setAutoAdjustToContents;

    protected bool resetScrollPos;

    protected bool freezeScroll;

    protected List<BoxColliderInfo> boxCollidersOrgSize = new List<BoxColliderInfo>();

    protected List<GameObject> clippedOutChilds = new List<GameObject>();

    protected static List<MUI_ClippedScroll> enabledScrolls = new List<MUI_ClippedScroll>();

    private bool thisScrollingInBoundary;

    private static bool scrollingInBoundary;

    protected static MUI_ClippedScroll_Materials clippedMaterials;

    private const float minScrollbarSize = 0.2f;

    private const float mouseWheelSpeed = 5f;

    private const float boundsMarginX = 0.1f;

    public static void UpdateMaterialsForObjectsWithoutClippedScroll(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        Renderer component = go.GetComponent<Renderer>();
        if (component != null && component.sharedMaterial != null && component.sharedMaterial.HasProperty("_ClipMinX") && go.GetComponent<MUI_ClippedScroll_DontClip>() == null)
        {
            component.material.SetFloat("_ClipMinX", go.transform.position.x - 100f);
            component.material.SetFloat("_ClipMaxX", go.transform.position.x + 100f);
            component.material.SetFloat("_ClipMinY", go.transform.position.y - 100f);
            component.material.SetFloat("_ClipMaxY", go.transform.position.y + 100f);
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
        Renderer component = go.GetComponent<Renderer>();
        if (component != null && component.sharedMaterial != null && component.sharedMaterial.HasProperty("_ClipMinX") && go.GetComponent<MUI_ClippedScroll_DontClip>() == null)
        {
            component.material.SetFloat("_ClipMinX", go.transform.position.x - 100f);
            component.material.SetFloat("_ClipMaxX", go.transform.position.x + 100f);
            component.material.SetFloat("_ClipMinY", go.transform.position.y - 100f);
            component.material.SetFloat("_ClipMaxY", go.transform.position.y + 100f);
        }
    }

    private void Awake()
    {
        awakeCalled = true;
        if (clippedMaterials == null)
        {
            GameObject gameObject = Resources.Load("UI/ClippedMaterials") as GameObject;
            if (gameObject == null)
            {
                Debug.LogError("Resources/UI/ClippedMaterials not found");
                return;
            }
            clippedMaterials = gameObject.GetComponent<MUI_ClippedScroll_Materials>();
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
        SetSize(scrollSize);
        scrollSizeOrg = scrollSize;
        if (autoAdjustToContents)
        {
            AutoAdjustToContents();
        }
    }

    private void OnEnable()
    {
        enabledScrolls.Add(this);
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
        if (thisScrollingInBoundary)
        {
            thisScrollingInBoundary = false;
            scrollingInBoundary = false;
        }
    }

    private void Start()
    {
        if (clipBkgToScreen != null)
        {
            doClipBkgToScreen = true;
        }
    }

    private void OnDrawGizmos()
    {
        Vector2 vector = Scale();
        Gizmos.color = Color.cyan;
        Vector3 vector2 = base.transform.position - new Vector3(0f, vector.y * scrollSize.y * 0.5f, 0f);
        Vector3 vector3 = new Vector3(vector.x * scrollSize.x, vector.y * scrollSize.y, 0.2f);
        Gizmos.DrawWireCube(vector2, vector3);
    }

    private Vector2 Scale()
    {
        return MUI_ClippedScroll.Scale(base.gameObject, false);
    }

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

    public void AutoAdjustToContents(bool adjustAfterChanges = true)
    {
        autoAdjustToContentsAfterChanges = adjustAfterChanges;
        setAutoAdjustToContents = true;
    }

    public void ResetPosition()
    {
        Vector3 localPosition = container.transform.localPosition;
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
        float x2 = scrollMargin.min.x - localPosition.x + x;
        float y2 = scrollMargin.min.y - localPosition.y + y;
        Scroll(x2, y2);
    }

    public bool ScrollTo(int listIdx)
    {
        Transform child = container.transform.GetChild(listIdx);
        if (child == null)
        {
            return false;
        }
        Vector2 vector = -child.localPosition;
        vector -= scrollSize * 0.5f;
        ScrollTo(vector.x, vector.y);
        return true;
    }

    public void ScrollToTop()
    {
        Vector3 localPosition = container.transform.localPosition;
        float y = scrollMargin.min.y - localPosition.y;
        Scroll(0f, y);
    }

    public void ScrollToBottom()
    {
        Vector3 localPosition = container.transform.localPosition;
        float y = scrollMargin.max.y - localPosition.y;
        Scroll(0f, y);
    }

    public bool IsScrolledToBottom()
    {
        Vector3 localPosition = container.transform.localPosition;
        if (Mathf.Abs(scrollMargin.max.y - localPosition.y) < 0.1f)
        {
            return true;
        }
        return false;
    }

    public bool IsScrolledToY(float y, float margin = 0.1f)
    {
        Vector3 localPosition = container.transform.localPosition;
        if (Mathf.Abs(scrollMargin.min.y + y - localPosition.y) < margin)
        {
            return true;
        }
        return false;
    }

    public void EnsureVisible(Vector3 pos)
    {
        Vector2 vector = Scale();
        Gizmos.color = Color.cyan;
        Vector3 vector2 = base.transform.position - new Vector3(0f, vector.y * scrollSize.y * 0.5f, 0f);
        Vector3 vector3 = new Vector3(vector.x * scrollSize.x, vector.y * scrollSize.y, 0f);
        Vector3 vector4 = vector2 - vector3 / 2f;
        Vector3 vector5 = vector2 + vector3 / 2f;
        Vector2 zero = Vector2.zero;
        if (scrollMargin.size.x > 0.001f)
        {
            if (pos.x < vector4.x)
            {
                zero.x = vector4.x - pos.x;
            }
            else if (pos.x > vector5.x)
            {
                zero.x = vector5.x - pos.x;
            }
        }
        if (scrollMargin.size.y > 0.001f)
        {
            if (pos.y < vector4.y)
            {
                zero.y = vector4.y - pos.y;
            }
            else if (pos.y > vector5.y)
            {
                zero.y = vector5.y - pos.y;
            }
        }
        if (zero.x != 0f || zero.y != 0f)
        {
            Scroll(zero.x / vector.x, zero.y / vector.y);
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
        for (int num = enabledScrolls.Count - 1; num >= 0; num--)
        {
            if (enabledScrolls[num].HaveClippedContents() && enabledScrolls[num].IsScreenPointInBounds(atPoint))
            {
                return enabledScrolls[num];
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
        if (lastScreenSizeChecksum != MUI_Screen.width + (MUI_Screen.height << 16))
        {
            lastScreenSizeChecksum = MUI_Screen.width + (MUI_Screen.height << 16);
            if (clipBkgToScreen != null)
            {
                doClipBkgToScreen = true;
            }
            changedContents = true;
        }
        StepDrag();
        StepMouseWheel();
    }

    private void LateUpdate()
    {
        Vector2 vector = scrollSize;
        Vector3 vector2 = container.transform.localPosition;
        bool flag = false;
        if (setAutoAdjustToContents)
        {
            flag = true;
            setAutoAdjustToContents = false;
            AdjustScrollSizeToContents();
            changedContents = true;
            doClipBkgToScreen = true;
        }
        if (doClipBkgToScreen)
        {
            flag = true;
            doClipBkgToScreen = false;
            ClipBkgToScreen();
        }
        if (changedContents)
        {
            flag = true;
            changedContents = false;
            UpdateAfterChanged();
        }
        if (flag && (vector - scrollSize).magnitude < 0.1f)
        {
            container.transform.localPosition = vector2;
            UpdateScroll();
        }
        if (resetScrollPos)
        {
            resetScrollPos = false;
            ResetPosition();
        }
    }

    private void ClipBkgToScreen()
    {
        if (!(clipBkgToScreen == null) && !(MUI_Input.GetCamera() == null))
        {
            if (clipBkgOrgSizeY <= 0f)
            {
                clipBkgOrgSizeY = clipBkgToScreen.transform.localScale.y;
            }
            Renderer component = clipBkgToScreen.GetComponent<Renderer>();
            if (!(component == null) && !(component.bounds.size.y <= 0f))
            {
                float num = MUI_Input.GetCamera().transform.position.y - MUI_Input.GetCamera().orthographicSize + clipScreenBottomMargin;
                if (!(component.bounds.min.y >= num) || !(clipBkgToScreen.transform.localScale.y >= clipBkgOrgSizeY))
                {
                    Vector3 localScale = clipBkgToScreen.transform.localScale;
                    float num2 = (component.bounds.max.y - num) / component.bounds.size.y;
                    num2 = Mathf.Min(num2, clipBkgOrgSizeY / localScale.y);
                    localScale.y *= num2;
                    Vector3 localPosition = clipBkgToScreen.transform.localPosition;
                    float num3 = (clipBkgToScreen.transform.localScale.y - localScale.y) / 2f;
                    localPosition.y += num3;
                    clipBkgToScreen.transform.localPosition = localPosition;
                    clipBkgToScreen.transform.localScale = localScale;
                    clipBkgToScreen.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
                    num2 = (scrollSize.y - num3 * 2f) / scrollSize.y;
                    num3 = (scrollSize.y - scrollSize.y * num2) / 2f;
                    if (scrollbarHorz != null)
                    {
                        localPosition = scrollbarHorz.transform.localPosition;
                        localPosition.y += num3;
                        scrollbarHorz.transform.localPosition = localPosition;
                    }
                    scrollSize.y *= num2;
                    if (scrollbarVert != null)
                    {
                        localScale = scrollbarVert.transform.localScale;
                        localScale.y *= num2;
                        scrollbarVert.transform.localScale = localScale;
                        scrollbarVert_scale *= num2;
                        localPosition = scrollbarVert.transform.localPosition;
                        localPosition.y += num3;
                        scrollbarVert.transform.localPosition = localPosition;
                    }
                    changedContents = true;
                }
            }
        }
    }

    public void RestoreOrgScrollSize()
    {
        if (!awakeCalled)
        {
            scrollSizeOrg = scrollSize;
        }
        Vector2 vector = scrollSize;
        vector.y = scrollSizeOrg.y;
        float num = (scrollSize.y - vector.y) / 2f;
        float num2 = vector.y / scrollSize.y;
        Vector3 localPosition;
        if (scrollbarVert != null)
        {
            Vector3 localScale = scrollbarVert.transform.localScale;
            localScale.y *= num2;
            scrollbarVert.transform.localScale = localScale;
            scrollbarVert_scale *= num2;
            localPosition = scrollbarVert.transform.localPosition;
            localPosition.y += num;
            scrollbarVert.transform.localPosition = localPosition;
        }
        Vector3 localScale2 = clipBkgToScreen.transform.localScale;
        localScale2.y += vector.y - scrollSize.y;
        clipBkgToScreen.transform.localScale = localScale2;
        localPosition = clipBkgToScreen.transform.localPosition;
        localPosition.y += num;
        clipBkgToScreen.transform.localPosition = localPosition;
        clipBkgToScreen.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
        clipBkgOrgSizeY = 0f;
        scrollSize = vector;
    }

    private void AdjustScrollSizeToContents()
    {
        if (clipBkgToScreen == null)
        {
            return;
        }
        Vector3 localPosition = container.transform.localPosition;
        localPosition.x = 0f;
        localPosition.y = 0f;
        container.transform.localPosition = localPosition;
        Vector2 vector = Scale();
        Bounds mergedBounds = default(Bounds);
        UpdateMaterials(container, ref mergedBounds);
        mergedBounds.min -= new Vector3(0f, boundsMarginY, 0f);
        Vector2 vector2 = scrollSize;
        vector2.y = Mathf.Max(1f, mergedBounds.size.y / vector.y);
        if (keepMinOrgScrollSize)
        {
            vector2.y = Mathf.Max(vector2.y, scrollSizeOrg.y);
        }
        float num = (scrollSize.y - vector2.y) / 2f;
        float num2 = vector2.y / scrollSize.y;
        Vector3 localPosition2;
        if (scrollbarHorz != null)
        {
            localPosition2 = scrollbarHorz.transform.localPosition;
            localPosition2.y += num;
            scrollbarHorz.transform.localPosition = localPosition2;
        }
        if (scrollbarVert != null)
        {
            Vector3 localScale = scrollbarVert.transform.localScale;
            localScale.y *= num2;
            scrollbarVert.transform.localScale = localScale;
            scrollbarVert_scale *= num2;
            localPosition2 = scrollbarVert.transform.localPosition;
            localPosition2.y += num;
            scrollbarVert.transform.localPosition = localPosition2;
        }
        Vector3 localScale2 = clipBkgToScreen.transform.localScale;
        localScale2.y += vector2.y - scrollSize.y;
        clipBkgToScreen.transform.localScale = localScale2;
        localPosition2 = clipBkgToScreen.transform.localPosition;
        localPosition2.y += num;
        clipBkgToScreen.transform.localPosition = localPosition2;
        clipBkgToScreen.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
        clipBkgOrgSizeY = 0f;
        scrollSize = vector2;
    }

    private void UpdateMaterials(GameObject go, ref Bounds mergedBounds)
    {
        Renderer component = go.GetComponent<Renderer>();
        if (component != null)
        {
            if (component.material != null && go.GetComponent<MUI_ClippedScroll_DontClip>() == null)
            {
                if (!component.material.HasProperty("_ClipMinX") && clippedMaterials != null)
                {
                    TextMesh component2 = go.GetComponent<TextMesh>();
                    if (component2 != null)
                    {
                        int num = 0;
                        while (num < clippedMaterials.fonts.Length)
                        {
                            if (clippedMaterials.fonts[num].font == component2.font)
                            {
                                component.material = clippedMaterials.fonts[num].materialClipped;
                                break;
                            }
                            num++;
                        }
                        if (num >= clippedMaterials.fonts.Length)
                        {
                            Debug.LogError(go.name + " - font " + component2.font.name + " not found in ClippedMaterials/fonts prefab");
                        }
                    }
                    else
                    {
                        int num2 = 0;
                        while (num2 < clippedMaterials.materials.Length)
                        {
                            if (string.Equals(clippedMaterials.materials[num2].materialOrg.name, component.material.name.Replace(" (Instance)", ""), StringComparison.OrdinalIgnoreCase))
                            {
                                component.material = clippedMaterials.materials[num2].materialClipped;
                                break;
                            }
                            num2++;
                        }
                        if (num2 >= clippedMaterials.materials.Length)
                        {
                            Debug.LogError(go.name + " - material " + component.material.name + " not found in ClippedMaterials/materials prefab");
                        }
                    }
                }
                component.material.SetFloat("_ClipMinX", clipArea.min.x);
                component.material.SetFloat("_ClipMaxX", clipArea.max.x);
                component.material.SetFloat("_ClipMinY", clipArea.min.y);
                component.material.SetFloat("_ClipMaxY", clipArea.max.y);
            }
            if (go.activeInHierarchy && (component.bounds.size.x > 0f || component.bounds.size.y > 0f))
            {
                if (mergedBounds.size.x > 0f || mergedBounds.size.y > 0f)
                {
                    mergedBounds.Encapsulate(component.bounds);
                }
                else
                {
                    mergedBounds = component.bounds;
                }
            }
        }
        foreach (Transform item in go.transform)
        {
            UpdateMaterials(item.gameObject, ref mergedBounds);
        }
    }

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

    private void UpdateColliders(GameObject go)
    {
        bool flag = false;
        if (ignoreCollidersOfSubobjects != null)
        {
            for (int i = 0; i < ignoreCollidersOfSubobjects.Length; i++)
            {
                if (!(ignoreCollidersOfSubobjects[i] == null) && (ignoreCollidersOfSubobjects[i] == go || go.transform.IsChildOf(ignoreCollidersOfSubobjects[i].transform)))
                {
                    flag = true;
                    break;
                }
            }
        }
        Collider[] components = go.GetComponents<Collider>();
        if (components != null && !flag)
        {
            for (int j = 0; j < components.Length; j++)
            {
                if (!(components[j] is BoxCollider))
                {
                    Debug.LogError("Error - " + go.name + " - collider inside ClippedScroll must be BoxCollider");
                    continue;
                }
                BoxCollider boxCollider = components[j] as BoxCollider;
                BoxColliderInfo boxColliderOrgSize = GetBoxColliderOrgSize(boxCollider);
                Vector2 vector = Scale(go, true);
                Bounds bounds = boxColliderOrgSize.bounds;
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
                Renderer component = go.GetComponent<Renderer>();
                MUI_click_Effect component2 = go.GetComponent<MUI_click_Effect>();
                if (component != null && !component.enabled)
                {
                    continue;
                }
                if (component2 != null && component2.IsDisabled())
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
                float num = (Mathf.Max(bounds.min.x, clipArea.min.x) - go.transform.position.x) / vector.x;
                float num2 = (Mathf.Min(bounds.max.x, clipArea.max.x) - go.transform.position.x) / vector.x;
                float num3 = (Mathf.Max(bounds.min.y, clipArea.min.y) - go.transform.position.y) / vector.y;
                float num4 = (Mathf.Min(bounds.max.y, clipArea.max.y) - go.transform.position.y) / vector.y;
                boxCollider.center = new Vector3((num + num2) / 2f, (num3 + num4) / 2f, boxCollider.center.z);
                boxCollider.size = new Vector3(num2 - num, num4 - num3, boxCollider.size.z);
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

    private void UpdateAfterChanged()
    {
        Vector2 vector = Scale();
        clipArea.size = vector * scrollSize;
        clipArea.center = base.transform.position - new Vector3(0f, clipArea.size.y / 2f, 0f);
        Bounds mergedBounds = default(Bounds);
        UpdateMaterials(container, ref mergedBounds);
        if (mergedBounds.size.x > clipArea.size.x)
        {
            mergedBounds.min += new Vector3(0f, 0.1f, 0f);
        }
        if (mergedBounds.size.y > clipArea.size.y)
        {
            mergedBounds.min -= new Vector3(0f, boundsMarginY, 0f);
        }
        if (mergedBounds.size.x > 0f || mergedBounds.size.y > 0f)
        {
            mergedBounds.center -= new Vector3(container.transform.localPosition.x * vector.x, container.transform.localPosition.y * vector.y, 0f);
        }
        Vector3 zero = Vector3.zero;
        Vector3 zero2 = Vector3.zero;
        Vector3 localScale;
        if (mergedBounds.size.x > clipArea.size.x && scrollbarHorz != null)
        {
            if (mergedBounds.max.x > clipArea.max.x)
            {
                zero.x = (0f - (mergedBounds.max.x - clipArea.max.x)) / vector.x;
            }
            else
            {
                zero.x = 0f;
            }
            zero.x = Mathf.Min(zero.x, 0f);
            if (mergedBounds.min.x < clipArea.min.x)
            {
                zero2.x = (clipArea.min.x - mergedBounds.min.x) / vector.x;
            }
            else
            {
                zero2.x = 0f;
            }
            zero2.x = Mathf.Max(zero2.x, 0f);
            localScale = scrollbarHorz.transform.localScale;
            localScale.x = scrollbarHorz_scale.x * Mathf.Max(clipArea.size.x / mergedBounds.size.x, 0.2f);
            scrollbarHorz.transform.localScale = localScale;
            scrollbarHorz.SetActive(true);
            scrollbarHorz.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            zero.x = 0f;
            zero2.x = 0f;
            if (scrollbarHorz != null)
            {
                scrollbarHorz.SetActive(false);
            }
        }
        if (mergedBounds.size.y > clipArea.size.y && scrollbarVert != null)
        {
            if (mergedBounds.max.y > clipArea.max.y)
            {
                zero.y = (0f - (mergedBounds.max.y - clipArea.max.y)) / vector.y;
            }
            else
            {
                zero.y = 0f;
            }
            zero.y = Mathf.Min(zero.y, 0f);
            if (mergedBounds.min.y < clipArea.min.y)
            {
                zero2.y = (clipArea.min.y - mergedBounds.min.y) / vector.y;
            }
            else
            {
                zero2.y = 0f;
            }
            zero2.y = Mathf.Max(zero2.y, 0f);
            localScale = scrollbarVert.transform.localScale;
            localScale.y = scrollbarVert_scale.y * Mathf.Max(clipArea.size.y / mergedBounds.size.y, 0.2f);
            scrollbarVert.transform.localScale = localScale;
            scrollbarVert.SetActive(true);
            scrollbarVert.SendMessage("Calculate", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            zero.y = 0f;
            zero2.y = 0f;
            if (scrollbarVert != null)
            {
                scrollbarVert.SetActive(false);
            }
        }
        scrollMargin.min = zero;
        scrollMargin.max = zero2;
        UpdateScroll();
    }

    private void UpdateScroll()
    {
        Vector3 localPosition = container.transform.localPosition;
        localPosition.x = Mathf.Clamp(localPosition.x, scrollMargin.min.x, scrollMargin.max.x);
        localPosition.y = Mathf.Clamp(localPosition.y, scrollMargin.min.y, scrollMargin.max.y);
        container.transform.localPosition = localPosition;
        if (scrollbarHorz != null && scrollbarHorz.activeSelf && scrollMargin.size.x > 0f)
        {
            Vector3 localPosition2 = scrollbarHorz.transform.localPosition;
            localPosition2.x = (0.5f - (localPosition.x - scrollMargin.min.x) / scrollMargin.size.x) * (1f - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
            scrollbarHorz.transform.localPosition = localPosition2;
        }
        if (scrollbarVert != null && scrollbarVert.activeSelf && scrollMargin.size.y > 0f)
        {
            Vector3 localPosition3 = scrollbarVert.transform.localPosition;
            localPosition3.y = (-0.5f + (0.5f - (localPosition.y - scrollMargin.min.y) / scrollMargin.size.y) * (1f - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y)) * scrollSize.y;
            scrollbarVert.transform.localPosition = localPosition3;
        }
        Physics.SyncTransforms();
        UpdateColliders(container);
    }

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
        Vector3 vector = new Vector3(MUI_Input.GetCamera().transform.position.x + (p.x / Screen.width - 0.5f) * MUI_Input.GetCamera().orthographicSize * 2f * Screen.width / Screen.height, MUI_Input.GetCamera().transform.position.y + (p.y / Screen.height - 0.5f) * MUI_Input.GetCamera().orthographicSize * 2f, 0f);
        if (vector.x < clipArea.min.x || vector.x > clipArea.max.x || vector.y < clipArea.min.y || vector.y > clipArea.max.y)
        {
            return false;
        }
        return true;
    }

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
            Vector2 vector = MUI_Input.vDrag / Screen.height * MUI_Input.GetCamera().orthographicSize * 2f / Scale();
            if (dragScrollbarHorz && scrollbarHorz != null)
            {
                Vector3 localPosition = scrollbarHorz.transform.localPosition;
                float num = 0.5f * (1f - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
                float num2 = (0f - 0.5f) * (1f - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x;
                localPosition.x = Mathf.Clamp(localPosition.x + vector.x, num2, num);
                scrollbarHorz.transform.localPosition = localPosition;
                Vector3 localPosition2 = container.transform.localPosition;
                localPosition2.x = scrollMargin.min.x - (localPosition.x / Mathf.Max((1f - scrollbarHorz.transform.localScale.x / scrollbarHorz_scale.x) * scrollSize.x, 1E-05f) - 0.5f) * scrollMargin.size.x;
                container.transform.localPosition = localPosition2;
                UpdateScroll();
                return;
            }
            if (dragScrollbarVert && scrollbarVert != null)
            {
                Vector3 localPosition3 = scrollbarVert.transform.localPosition;
                float num3 = (-0.5f + 0.5f * (1f - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y)) * scrollSize.y;
                float num4 = (-0.5f + -0.5f * (1f - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y)) * scrollSize.y;
                localPosition3.y = Mathf.Clamp(localPosition3.y + vector.y, num4, num3);
                scrollbarVert.transform.localPosition = localPosition3;
                Vector3 localPosition4 = container.transform.localPosition;
                localPosition4.y = scrollMargin.min.y + (0.5f - (localPosition3.y / Mathf.Max(scrollSize.y, 1E-05f) + 0.5f) / (1f - scrollbarVert.transform.localScale.y / scrollbarVert_scale.y)) * scrollMargin.size.y;
                container.transform.localPosition = localPosition4;
                UpdateScroll();
                return;
            }
            if (scrollMargin.size.x <= 0f)
            {
                vector.x = 0f;
            }
            if (scrollMargin.size.y <= 0f)
            {
                vector.y = 0f;
            }
            Scroll(vector.x, vector.y);
            if (HaveClippedContents() && !scrollingInBoundary)
            {
                thisScrollingInBoundary = true;
                scrollingInBoundary = true;
            }
        }
    }

    private void StepMouseWheel()
    {
        float axis = Input.GetAxis("Mouse ScrollWheel");
        if (!(Mathf.Abs(axis) < 0.1f) && !freezeScroll && IsScreenPointInBounds(Input.mousePosition))
        {
            if (scrollMargin.size.y > 0f)
            {
                Scroll(0f, (0f - axis) * 5f);
            }
            else if (scrollMargin.size.x > 0f)
            {
                Scroll(axis * 5f, 0f);
            }
        }
    }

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

    protected class BoxColliderInfo
    {
        public BoxCollider box;

        public Vector3 center;

        public Vector3 size;

        public Bounds bounds;
    }
}
