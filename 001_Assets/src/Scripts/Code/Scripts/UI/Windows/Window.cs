/*
 * Base window that shows and hides by activating its GameObject and records which window is
 * active. It can remember the window that opened it and the object passed in, so hiding re-shows
 * that caller with its own saved arguments and unwinds one step back. Static helpers lay out
 * prefab copies in grids under a holder, optionally skipping indices through a filter, and create
 * or empty those holders. GetWindowRect locates a background child by its scale.
 */
using UnityEngine;
using Unity.Mathematics;

public abstract class Window : MonoBehaviour, IWindow
{
	public const float OFFSET_Y = 0.75f;
	public const float PADDING_X = 0.75f;
	public const float PADDING_Y = 2f;
	public const float TEXT_PADDING = 0.25f;
	protected Window windowCaller;
	private Transform wndBkg;
	private object objectPassed;

	/// <summary>
	/// Set on every Show. Hide clears it only while it still points at the hiding window.
	/// </summary>
	public static Window Active { get; set; }
	public bool IsVisible { get { return gameObject.activeSelf; } }

	public enum GridAlignment
	{
		Side,
		Center
	}
	/// <summary>
	/// Returning false skips that index without using up a grid cell.
	/// </summary>
	public delegate bool WindowFilter(int index);
	public delegate void WindowFilterItemBuilt(int index, int listIndex, Component component);
	public delegate void WindowItemBuilt(int index, Component component);

	public virtual void Show()
	{
		// A plain Show drops any earlier caller and passed object, so hiding this window
		// afterwards reopens nothing.
		Window.Active = this;
		windowCaller = null;
		objectPassed = null;
		gameObject.SetActive(true);
	}
	public virtual void Show(object obj)
	{
		Show();
		objectPassed = obj;

		// A Window passed as the object is taken as the caller rather than as data.
		if (obj is Window) {
			windowCaller = (Window)obj;
			objectPassed = null;
		}
	}
	public virtual void Show(object obj, Window caller)
	{
		Show(obj);
		windowCaller = caller;
	}

	public virtual void Hide()
	{
		if (Active == this)
		{
			Active = null;
		}
		gameObject.SetActive(false);

		// Reopens the caller with the object and caller it stored, so A→B→C unwinds to B, and B
		// can still unwind to A. Showing the caller also makes it Active again.
		if (windowCaller != null)
		{
			if (windowCaller.objectPassed != null)
			{
				if (windowCaller.windowCaller != null)
				{
					windowCaller.Show(windowCaller.objectPassed, windowCaller.windowCaller);
				}
				else
				{
					windowCaller.Show(windowCaller.objectPassed);
				}
			}
			else
			{
				windowCaller.Show();
			}
		}
	}
	protected void ClearData()
	{
		objectPassed = null;
		windowCaller = null;
	}

	/// <summary>
	/// The caller is only deactivated, not hidden through Hide. Active and its own caller link stay
	/// as they are, and the target reopens it on Hide.
	/// </summary>
	public static void SwitchWindow(Window caller, Window target, object param)
	{
		caller.gameObject.SetActive(false);
		target.Show(param, caller);
	}


	/// <summary>
	/// Caches the background transform after the first successful search. Returns its local
	/// position and local scale as the rect's position and size, or a default rect after logging an
	/// error.
	/// </summary>
	public Rect GetWindowRect()
	{
		if (wndBkg == null)
		{
			wndBkg = FindWindowBackground(transform);
			if (wndBkg == null)
			{
				Debug.LogError("Cannot find window background in " + gameObject, gameObject);
				return default;
			}
		}

		Vector3 scale = wndBkg.localScale;
		Vector3 pos = wndBkg.localPosition;
		return new Rect(pos.x, pos.y, scale.x, scale.y);
	}
	/// <summary>
	/// Depth-first search that returns the first descendant whose local x scale is exactly 13.25.
	/// </summary>
	private Transform FindWindowBackground(Transform p)
	{
		for(int i = 0; i < p.childCount; ++i)
		{
			Transform t = p.GetChild(i);
			if (t.localScale.x == 13.25f)
			{
				return t;
			}
			if (t.childCount > 0)
			{
				Transform found = FindWindowBackground(t);
				if (found != null)
				{
					return found;
				}
			}
		}
		return null;
	}

	public static void BuildGrid(int rows, int cols, float offsetX, float offsetY, GridAlignment alignment, Transform holder, Component prefab, WindowItemBuilt onBuilt)
	{
		BuildGrid(rows, cols, offsetX, offsetY, alignment, holder, prefab.transform, prefab, null, onBuilt);
	}
	public static void BuildGrid(int rows, int cols, float offsetX, float offsetY, GridAlignment alignment, Transform holder, Component prefab, WindowFilter filter, WindowItemBuilt onBuilt)
	{
		BuildGrid(rows, cols, offsetX, offsetY, alignment, holder, prefab.transform, prefab, filter, onBuilt);
	}
	public static void BuildGrid(int rows, int cols, float offsetX, float offsetY, GridAlignment alignment, Transform holder, Transform position, Component prefab, WindowItemBuilt onBuilt)
	{
		BuildGrid(rows, cols, offsetX, offsetY, alignment, holder, position, prefab, null, onBuilt);
	}
	/// <summary>
	/// Cells are filled left to right and top to bottom from the anchor's local position. With
	/// Center alignment and 3 columns at offset 2, x starts 2 units left of the anchor. With 2 rows
	/// at offset 1, y starts 0.5 above it.
	/// </summary>
	private static void BuildGrid(int rows, int cols, float offsetX, float offsetY, GridAlignment alignment, Transform holder, Transform position, Component prefab, WindowFilter filter, WindowItemBuilt onBuilt)
	{
		float x = position.localPosition.x;
		float y = position.localPosition.y;

		float2 c = float2.zero;
		if (alignment == GridAlignment.Center)
		{
			c.x = (cols - 1) * offsetX * 0.5f;
			c.y = (rows - 1) * offsetY * 0.5f;

			x -= c.x;
			y += c.y;
		}

		int idx = 0;
		for(int i = 0; i < rows; ++i)
		{
			for(int j = 0; j < cols; ++j)
			{
				// A rejected index is consumed, but j-- keeps the same cell, so accepted items
				// pack together without gaps. The loop returns once a rejected index reaches
				// rows*cols.
				if (filter != null && !filter(idx))
				{
					idx++;

					j--;
					if (idx >= rows * cols)
					{
						return;
					}
					continue;
				}

				Component item = Instantiate(prefab, holder);
				item.transform.localPosition = new Vector3(x, y, 0);
				item.gameObject.SetActive(true);
				x += offsetX;

				if (onBuilt != null)
				{
					onBuilt(idx, item);
				}

				idx++;
			}
			// Each new row resets x to the aligned start and moves one offset down.
			x = position.localPosition.x - c.x;
			y -= offsetY;
		}
	}
	/// <summary>
	/// Builds up to items entries and returns how many were placed. Rows are items/cols+1, so 6
	/// items in 3 columns give 3 rows, and the Center offset uses all 3. The idx &gt;= items check
	/// stops the build after the sixth entry.
	/// </summary>
	private static int BuildListGrid(int items, int cols, float offsetX, float offsetY, GridAlignment alignment, Transform holder, Transform position, Component prefab, WindowFilter filter, WindowFilterItemBuilt onBuilt, int filterOffset = 0, int filterItterOrder = 1)
	{
		int rows = items / cols + 1; ;
		float x = position.localPosition.x;
		float y = position.localPosition.y;

		float2 c = float2.zero;
		if (alignment == GridAlignment.Center)
		{
			c.x = (cols - 1) * offsetX * 0.5f;
			c.y = (rows - 1) * offsetY * 0.5f;

			x -= c.x;
			y += c.y;
		}

		int idx = 0;
		int listIdx = 0;
		for (int i = 0; i < rows; ++i)
		{
			for (int j = 0; j < cols; ++j)
			{
				if (idx >= items)
				{
					return listIdx;
				}

				// The filter sees filterOffset + idx*filterItterOrder. With offset 9 and order -1,
				// it is asked about 9, 8, 7, and so on. onBuilt still gets the raw idx, plus
				// listIdx, the count of items placed before this one.
				if (filter != null && !filter(filterOffset + (idx * filterItterOrder)))
				{
					idx++;

					j--;
					if (idx >= rows * cols)
					{
						return listIdx;
					}
					continue;
				}

				Component item = Instantiate(prefab, holder);
				item.transform.localPosition = new Vector3(x, y, 0);
				item.gameObject.SetActive(true);
				x += offsetX;

				if (onBuilt != null)
				{
					onBuilt(idx, listIdx, item);
				}

				idx++;
				listIdx++;
			}
			x = position.localPosition.x - c.x;
			y -= offsetY;
		}
		return listIdx;
	}
	public static int BuildListGrid(int items, int cols, float offsetX, float offsetY, GridAlignment alignment, Transform holder, Transform position, Component prefab, WindowFilter filter, WindowItemBuilt onBuilt, int filterOffset = 0, int filterItterOrder = 1)
	{
		// Adapts the two-index callback by dropping listIdx.
		return BuildListGrid(items, cols, offsetX, offsetY, alignment, holder, position, prefab, filter, (int _idx, int _listIdx, Component _c) => { onBuilt(_idx, _c); }, filterOffset, filterItterOrder);
	}
	public static int BuildListGrid(int items, int cols, float offsetX, float offsetY, GridAlignment alignment, Transform holder, Transform position, Component prefab, WindowFilter filter, int filterOffset, int filterItterOrder, WindowItemBuilt onBuilt)
	{
		return BuildListGrid(items, cols, offsetX, offsetY, alignment, holder, position, prefab, filter, onBuilt, filterOffset, filterItterOrder);
	}
	public static int BuildListGrid(int items, int cols, float offsetX, float offsetY, GridAlignment alignment, MUI_ClippedScroll scroll, Transform position, Component prefab, WindowFilter filter, int filterOffset, int filterItterOrder, WindowItemBuilt onBuilt)
	{
		// Items go into the scroll's container, and the scroll is told its contents changed only
		// after all of them are placed.
		int addedItems = BuildListGrid(items, cols, offsetX, offsetY, alignment, scroll.container.transform, position, prefab, filter, onBuilt, filterOffset, filterItterOrder);
		scroll.ContentsChanged();
		return addedItems;
	}
	public static int BuildListGrid(int items, int cols, float offsetX, float offsetY, GridAlignment alignment, MUI_ClippedScroll scroll, Transform position, Component prefab, WindowFilter filter, WindowItemBuilt onBuilt)
	{
		int addedItems = BuildListGrid(items, cols, offsetX, offsetY, alignment, scroll.container.transform, position, prefab, filter, onBuilt);
		scroll.ContentsChanged();
		return addedItems;
	}
	public static int BuildListGrid(int items, int cols, float offsetX, float offsetY, GridAlignment alignment, MUI_ClippedScroll scroll, Transform position, Component prefab, WindowFilter filter, WindowFilterItemBuilt onBuilt)
	{
		int addedItems = BuildListGrid(items, cols, offsetX, offsetY, alignment, scroll.container.transform, position, prefab, filter, onBuilt);
		scroll.ContentsChanged();
		return addedItems;
	}
	public static int BuildListGrid(int items, int cols, float offsetX, float offsetY, GridAlignment alignment, MUI_Scroll scroll, Transform position, Component prefab, WindowFilter filter, WindowItemBuilt onBuilt)
	{
		// Items are parented directly to the scroll, which then resizes itself.
		int addedItems = BuildListGrid(items, cols, offsetX, offsetY, alignment, scroll.transform, position, prefab, filter, onBuilt);
		scroll.AutoCalculateSize();
		return addedItems;
	}

	/// <summary>
	/// Replaces the referenced transform with a new "Holder" object under parent, with local
	/// position, rotation and scale reset.
	/// </summary>
	public static void CreateHolder(ref Transform holder, Transform parent, bool setActive = true)
	{
		holder = new GameObject("Holder").transform;
		holder.parent = parent;
		holder.localPosition = Vector3.zero;
		holder.localRotation = Quaternion.identity;
		holder.localScale = Vector3.one;
		holder.gameObject.SetActive(setActive);
	}

	public static void EmptyHolder(Transform holder, int skip = 0)
	{
		// Destroys from the last child down to index skip, so the first skip children remain.
		// Going backwards keeps the remaining indices valid while each child is destroyed
		// immediately.
		for (int i = holder.childCount - 1; i >= skip; --i)
		{
			DestroyImmediate(holder.GetChild(i).gameObject);
		}
	}

	public static void EmptyHolder(MUI_ClippedScroll scroll, int skip = 0)
	{
		EmptyHolder(scroll.container.transform, skip);
	}
}
