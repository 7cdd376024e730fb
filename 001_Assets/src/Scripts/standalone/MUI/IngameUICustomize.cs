/*
 * Lets moveable UI objects be repositioned and remembers their positions in PlayerPrefs. Awake
 * merges the three configured arrays into one indexed list, records each object's default local
 * position and then loads saved positions. The merged index is the key written to the save, so
 * reordering the arrays changes which object gets which position. A checksum of the array sizes,
 * screen size and dpi guards the save: a mismatch at load ignores it, and a mismatch while running
 * resets everything. The editor drives SetPosition during a drag and StopDrag at its end; StopDrag
 * snaps to similar-shaped nearby items, and text anchors follow which third of the view an item
 * sits in.
 */
using UnityEngine;
using System.Globalization;
using System;

public class IngameUICustomize : MonoBehaviour
{
	/// <summary>
	/// Written as the first checksum field; Load ignores saves made with a different value.
	/// </summary>
	private const int ver = 1;
    public GameObject[] moveableItemsCommon;
    public GameObject[] moveableItemsRegular;
    public GameObject[] moveableItemsBackMode;

    public GameObject[] dontShowItems; // hide all these items and childs while editing (helpers, backups)

    public TextMesh[] alignTextMeshes; // only these textmeshes will use the alignment depending on item position

    /// <summary>
    /// Common, regular and back-mode items in that order; this index is the save key and also
    /// indexes defPos and changedPos.
    /// </summary>
    protected GameObject[] allItems;
    protected Vector3[] defPos;
    protected bool[] changedPos;
    /// <summary>
    /// True once any item is away from its default; Save writes nothing while this is false.
    /// </summary>
    protected bool anyChanged;

    void Awake()
    {
        // merge all items together for simpler handiling
        allItems = new GameObject[moveableItemsCommon.Length + moveableItemsRegular.Length + moveableItemsBackMode.Length];
        int idx = 0;
        for( int i = 0; i < moveableItemsCommon.Length; i++ )
        {
            allItems[idx++] = moveableItemsCommon[i];
        }
        for (int i = 0; i < moveableItemsRegular.Length; i++)
        {
            allItems[idx++] = moveableItemsRegular[i];
        }
        for (int i = 0; i < moveableItemsBackMode.Length; i++)
        {
            allItems[idx++] = moveableItemsBackMode[i];
        }

        defPos = new Vector3[allItems.Length];
        changedPos = new bool[allItems.Length];
        for( int i = 0; i < allItems.Length; i++ )
        {
            if (allItems[i] != null)
            {
                // Empty slots keep a zero default and are skipped by every later loop.
                defPos[i] = allItems[i].transform.localPosition;
            }
            changedPos[i] = false;
        }

        // Defaults are captured before loading so Reset can still return to them.
        Load();
    }

    void OnDestroy()
    {
        Save();
    }

    void Update()
    {
        // If the screen size or dpi changes while a custom layout is active, the live checksum no
        // longer matches and all positions revert to defaults.
        if (anyChanged && saveChecksum != GetChecksum())
	        Reset();
    }

    /// <summary>
    /// Builds a slash-separated path from the scene root down to go, e.g. "/Root/Panel/Button".
    /// </summary>
    string GetFullPath( GameObject go )
    {
        string path = go.name;
        Transform parent = go.transform;
        while( parent.parent != null )
        {
            parent = parent.parent;
            path = parent.name+"/"+path;
        }
        return "/"+path;
    }

    /// <summary>
    /// Also deletes both prefs keys, so the next launch starts from defaults as well.
    /// </summary>
    public void Reset()
    {
        for( int i = 0; i < allItems.Length; i++ )
        {
            if (allItems[i] != null)
            {
                allItems[i].transform.localPosition = defPos[i];
                changedPos[i] = false;
                UpdateTextStyle( allItems[i] );
            }
        }
        anyChanged = false;
        PlayerPrefs.DeleteKey("UICustomizeChecksum");
        PlayerPrefs.DeleteKey("UICustomizeSave");
        PlayerPrefs.Save();
    }

	string GetChecksum()
	{
		// Seven ';'-separated fields, e.g. "1;4;3;2;1920;1080;96"; Load checks them in this same
		// order.
		return ver + ";" + moveableItemsCommon.Length + ";" + moveableItemsRegular.Length + ";" + moveableItemsBackMode.Length + ";" +
			Screen.width + ";" + Screen.height + ";" + Screen.dpi;
	}

    public void Save()
    {
        if (!anyChanged)
            return;

		// Only items marked changed are stored, as index;x;y triples joined by ';', e.g.
		// "2;0.5000;-1.2500;5;3.0000;0.0000".
		PlayerPrefs.SetString("UICustomizeChecksum", GetChecksum());
		
		string save = "";
        for (int i = 0; i < allItems.Length; i++ )
        {
            if (allItems[i] != null && changedPos[i])
            {
                if (save.Length > 0)
                    save += ";";
                // Four decimals in the invariant culture let Load parse the values in any locale;
                // z is not stored and is taken from the current transform on load.
                save += i + ";" + allItems[i].transform.localPosition.x.ToString("0.0000", CultureInfo.InvariantCulture) + ";" + allItems[i].transform.localPosition.y.ToString("0.0000", CultureInfo.InvariantCulture);
            }
        }
        PlayerPrefs.SetString("UICustomizeSave", save);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Checksum of the screen the current layout belongs to; Update compares it with the live
    /// checksum.
    /// </summary>
    protected string saveChecksum = "";
    void Load()
    {
        // Kept even when a check below fails; Update only compares it once anyChanged has been
        // set.
        saveChecksum = PlayerPrefs.GetString("UICustomizeChecksum");

		if (saveChecksum.Length == 0)
			return;

		string[] s = saveChecksum.Split(';');
		if (s.Length != 7)
			return;

		if (int.Parse(s[0]) != ver)
			return;
		if (int.Parse(s[1]) != moveableItemsCommon.Length)
			return;
		if (int.Parse(s[2]) != moveableItemsRegular.Length)
			return;
		if (int.Parse(s[3]) != moveableItemsBackMode.Length)
			return;
		if (int.Parse(s[4]) != Screen.width)
			return;
		if (int.Parse(s[5]) != Screen.height)
			return;
		if (s[6] != Screen.dpi.ToString())
			return;

		string save = PlayerPrefs.GetString("UICustomizeSave");
        if (save.Length == 0)
            return;
        string[] split = save.Split(';');
        // Every entry has exactly three fields, so any other count throws away the whole save.
        if (split.Length % 3 != 0)
            return;

        int idx, i;
        Vector3 pos = new Vector3();
        for (i = 0; i < split.Length; i += 3)
        {
            idx = int.Parse(split[i]);
            // A failed TryParse leaves that coordinate at 0.
            float.TryParse(split[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.x);
            float.TryParse(split[i + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.y);
            // Indices outside the merged array or pointing at empty slots are skipped.
            if (idx >= 0 && idx < allItems.Length && allItems[idx] != null)
            {
                pos.z = allItems[idx].transform.localPosition.z;
                allItems[idx].transform.localPosition = pos;
                UpdateTextStyle(allItems[idx]);
                changedPos[idx] = true;
                anyChanged = true;
            }
        }
    }

    /// <summary>
    /// Returns -1 for objects that are not themselves in the merged list, including children of
    /// moveable items.
    /// </summary>
    public int FindItemIdx( GameObject go )
    {
        for (int i = 0; i < allItems.Length; i++ )
        {
            if (allItems[i] != null && allItems[i] == go)
                return i;
        }
        return -1;
    }

    public void SetPosition( GameObject go, Vector3 pos )
    {
        // Works in world space through transform.position, while the save stores localPosition.
        if (pos == go.transform.position)
            return;
        int idx = FindItemIdx( go );
        if (idx < 0)
            return;
        go.transform.position = pos;
        UpdateTextStyle( go );
        changedPos[idx] = true;
        anyChanged = true;

        // Without this, Update would compare against an empty or stale checksum and undo the move
        // on the next frame.
        saveChecksum = GetChecksum(); // avoid immediate reset
    }

    void UpdateTextStyle( GameObject go )
    {
        // The true argument includes inactive children, so hidden text meshes are realigned too.
        TextMesh[] tms = go.GetComponentsInChildren<TextMesh>(true);
        if (tms == null)
            return;

        TextAnchor anchor;
        TextAlignment alignment;
        GetTextStyle(go.transform.position, out anchor, out alignment);

        for (int i = 0; i < tms.Length;i++ )
        {
            if (!IsAlignTextMesh(tms[i]))
                continue;
            tms[i].anchor = anchor;
            tms[i].alignment = alignment;
        }
    }

    bool IsAlignTextMesh( TextMesh tm )
    {
        for (int i = 0; i < alignTextMeshes.Length; i++ )
        {
            if (tm == alignTextMeshes[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// Splits the camera view at the item's depth into thirds on each axis: for a view 12 wide
    /// centred at x=0, the split points are -2 and 2, so x=-3 gives Left, x=1 gives Center and
    /// x=2.5 gives Right. Rows pick Lower, Middle or Upper the same way.
    /// </summary>
    void GetTextStyle(Vector3 pos, out TextAnchor anchor, out TextAlignment alignment)
    {
        Vector3 campos = MUI_Input.GetCamera().transform.position;
        Vector2 camsize = GameExtensions.GetCameraFrustrumSizeAt( MUI_Input.GetCamera(), pos.z );

        if (pos.x < campos.x - camsize.x / 6.0f)
            alignment = TextAlignment.Left;
        else if (pos.x < campos.x + camsize.x / 6.0f)
            alignment = TextAlignment.Center;
        else
            alignment = TextAlignment.Right;

        if (pos.y < campos.y - camsize.y / 6.0f)
        {
            if (alignment == TextAlignment.Left)
                anchor = TextAnchor.LowerLeft;
            else if (alignment == TextAlignment.Center)
                anchor = TextAnchor.LowerCenter;
            else
                anchor = TextAnchor.LowerRight;
        }
        else if (pos.y < campos.y + camsize.y / 6.0f)
        {
            if (alignment == TextAlignment.Left)
                anchor = TextAnchor.MiddleLeft;
            else if (alignment == TextAlignment.Center)
                anchor = TextAnchor.MiddleCenter;
            else
                anchor = TextAnchor.MiddleRight;
        }
        else
        {
            if (alignment == TextAlignment.Left)
                anchor = TextAnchor.UpperLeft;
            else if (alignment == TextAlignment.Center)
                anchor = TextAnchor.UpperCenter;
            else
                anchor = TextAnchor.UpperRight;
        }
    }

    Bounds GetBounds( GameObject go )
    {
        // A zero-size bounds counts as empty, so the helper replaces it with the first renderer it
        // finds instead of growing it from the origin.
        Bounds res = new Bounds();
        GetBounds(go, ref res);
        return res;
    }

    void GetBounds(GameObject go, ref Bounds b)
    {
        Renderer rend = go.GetComponent<Renderer>();
        // Renderers with zero width and height add nothing; children are visited whatever this one
        // contributes.
        if( rend != null && (rend.bounds.size.x>0.0f||rend.bounds.size.y>0.0f))
        {
            if (b.size.x > 0.0f || b.size.y > 0.0f)
            {
                b.Encapsulate(rend.bounds);
            }
            else
                b = rend.bounds;
        }
        foreach (Transform child in go.transform)
        {
            GetBounds(child.gameObject, ref b);
        }
    }

    /// <summary>
    /// Snaps the dropped item so its bounds centre lines up with the closest other item's centre,
    /// on each axis independently. Candidates must be active, have renderer bounds, and have a
    /// width-to-height ratio within 0.3 of the dragged item's.
    /// </summary>
    public void StopDrag( GameObject go )
    {
        Vector3 endpos = go.transform.position;
        // The limits shrink as matches are found, so each axis ends on the closest centre:
        // candidates 0.15 and 0.05 away on x (with scale 1) leave the item aligned to the second.
        float diffX = 0.2f * MUI_data.scale;
        float diffY = 0.2f * MUI_data.scale;
        Bounds b = GetBounds(go);
        if (b.size.y == 0.0f)
            return; // parent object without any own renderer

        for (int i = 0; i < allItems.Length; i++ )
        {
            if (allItems[i] == null)
                continue;
            if (!allItems[i].activeSelf)
                continue; // invisible objects don't count as alignment
            if (go == allItems[i])
                continue;

            Bounds itemBounds = GetBounds(allItems[i]);
            if (itemBounds.size.y == 0.0f)
                continue; // parent object without any own renderer

            // E.g. ratios 2.0 and 2.2 pass this test, while 2.0 and 2.4 do not.
            float aspect1 = itemBounds.size.x / itemBounds.size.y;
            float aspect2 = b.size.x / b.size.y;
            if (Mathf.Abs( aspect1 - aspect2 ) > 0.3f)
                continue; // just dragging over something that has a different size than us, ignore that

            // see if we're close to some other or parent object
            float diffX1 = Mathf.Abs( itemBounds.center.x - b.center.x );
            if( diffX1 < diffX )
            {
                diffX = diffX1;
                endpos.x = go.transform.position.x + (itemBounds.center.x - b.center.x);
            }
            float diffY1 = Mathf.Abs(itemBounds.center.y - b.center.y);
            if (diffY1 < diffY)
            {
                diffY = diffY1;
                endpos.y = go.transform.position.y + (itemBounds.center.y - b.center.y);
            }
        }

        // Goes through SetPosition so the item is marked changed and its text is realigned.
        SetPosition(go, endpos);
    }
}
