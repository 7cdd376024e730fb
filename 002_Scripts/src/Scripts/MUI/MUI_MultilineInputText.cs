/*
 * Renders an editable multiline text field with a TextMesh and a second TextMesh clone as the
 * blinking cursor. The full string lives in textVal; SetText wraps it into textLines using
 * measured per-character widths and shows only the window firstLineIndex..lastLineIndex of lines
 * that fit the area. Click starts ReadKbdInputCoroutine, which reads typed keys, arrows, clicks or
 * a touch-screen keyboard each frame and sends the resulting text and cursor index back through
 * SetText. A static currentInputOwner lets one instance edit at a time, and CloseKeyboard ends
 * editing. Until the first Update runs Initialize, SetText only stores the value.
 */
using System;
using System.Collections;
using Unity.Mathematics;
using UnityEngine;

public class MUI_MultilineInputText : MonoBehaviour
{
	public delegate void InputFocus(MUI_MultilineInputText input);

    /// <summary>
    /// -1 means no limit; otherwise SetText cuts the text to this many characters before wrapping,
    /// e.g. limit 5 turns "abcdefg" into "abcde".
    /// </summary>
    public int LimitCharacters { get; set; } = -1;
	
	public string touchScreenKbdPlaceholderText = "";
	
	//! odnosi się tylko do textMesh & textArea, po zmniejszeniu rozmiarów i tak używana jest manualna implementacja klipowania (a nie rectTransform->Mask)
	public bool limitTextToArea = true;
	
    public TextMesh textMesh;
    public TextMesh emptyTextTip;
	
    public bool hideTouchScreenKbdInput;
		
	/// <summary>
	/// Raised by ReadKbdInputCoroutine when an instance becomes currentInputOwner.
	/// </summary>
	static public InputFocus onFocus;
    public delegate void NewLine();
    /// <summary>
    /// Raised at the end of SetText when the wrapped line count or the number of soft breaks in the
    /// shown text changes, or when more than one wrapped line changed.
    /// </summary>
    public NewLine linesChanged;
    public delegate void TextChanged(string text);
    public TextChanged textChanged;
    public Action onConfig;

	/// <summary>
	/// Entry i is the bottom of the rendered text with i+1 lines, relative to the textMesh origin;
	/// it places the cursor vertically and maps click heights to visible lines.
	/// </summary>
	protected float[] linePosY = new float[0];
	public string text
	{
		get
		{
			return textVal;
		}
		set
		{
            SetText(value, 0);
		}
	}

	/// <summary>
	/// Only the visible window of wrapped lines, joined with soft breaks, not the whole text.
	/// </summary>
	public string visualText
	{
		get
		{
			return textMesh.text;
		}
	}

	//! \param skipFrame - wymagane przy otwieraniu wywowływanym przez onHitOnce (jeżeli tekst edycji jest bliżej widza niż tło)
    public void SetKeyboardInputActive(bool active, bool skipFrame = false)
	{
		// Activating an instance that is already selected does nothing.
		if (active)
		{
			if (!selected)
			{
                skipNextReadFrame = skipFrame;
				Click();
			}
		}
		else
		{
			CloseKeyboard();
		}
	}

	/// <summary>
	/// Cursor on/off durations in unscaled seconds; scrollSpeed is the repeat interval while an
	/// arrow key is held.
	/// </summary>
	protected float cursorBlinkOnTime = 0.8f;
	protected float cursorBlinkOffTime = 0.6f;
    protected float scrollSpeed = 0.15f;

	/// <summary>
	/// Window of wrapped lines shown in textMesh; maxLinesCount is measured by
	/// UpdateTextProperties.
	/// </summary>
	protected int maxLinesCount = 0;
	protected int firstLineIndex = 0;
	protected int lastLineIndex = 0;
	/// <summary>
	/// Character index into textVal, from 0 to textVal.Length.
	/// </summary>
	protected int cursorPos = 0;

	protected bool initialized = false;

	protected string[] textLines = new string[0];
    protected string textVal = "";
    /// <summary>
    /// Number of Update calls before Initialize runs.
    /// </summary>
    protected int initializeDelay = 1;
    protected float textMeshFieldWidth = 10;
    protected float textMeshFieldWidthScaled = 10;
    protected float textMeshFieldHeight = 10;
    protected float textMeshFieldHeightScaled = 10;
	
	protected bool selected = false;
	
	protected int updatesSinceClick = 0;
    protected TouchScreenKeyboard touchKeyboard;
    protected float lastScaleX = 0;
    protected TextMesh textMeshCursor;
    protected float cursorSize = 0;
    protected float cursorSetBlinkTime = 0;
	protected float lastScrollKeyTime = 0;
	protected float showTime = 0;
    /// <summary>
    /// Cache from char to measured width in world units; cleared whenever the scaled field width
    /// changes.
    /// </summary>
    protected System.Collections.Hashtable dictCharWidth = new System.Collections.Hashtable();
    /// <summary>
    /// Negative x means no pending click; otherwise a click offset from the textMesh origin for the
    /// edit loop to turn into a character index.
    /// </summary>
    protected Vector2 setClickCursorPos = new Vector2(-1f, -1f);
    protected Renderer textMeshRenderer;
    protected int lastNewLinesCount = 0;
    protected int lastWrapLinesCount = 0;
    private bool skipNextReadFrame = false;
    /// <summary>
    /// True when the cursor index is at the start of a wrapped line but the cursor is drawn at the
    /// end of the previous line.
    /// </summary>
    protected bool cursorAtEndLine = false;

    void Awake()
    {
        textMeshRenderer = textMesh.GetComponent<Renderer>();

        // The component is disabled here; UpdateTextProperties still reads its W and H.
        var settings = textMesh.gameObject.GetComponent<MUI_setup_TextArea>();
        if (settings)
        {
            settings.enabled = false;
        }
        else
        {
            Debug.LogError("MUI_setup_TextArea required for text size");
        }
    }
	void Start ()
	{
		if (textMesh.alignment != TextAlignment.Left)
		{
			Debug.LogError("textMesh - Alignment - supportowany tylko Left, inne nie mają sensu");
		}
		// Adopts the text authored in the TextMesh when no text was set before Start.
		if (textVal.Length == 0 && textMesh.text.Length > 0)
		{
			textVal = textMesh.text;
		}

        SetText(textVal, 0);
	}

	void OnEnable()
	{
		showTime = Time.unscaledTime;
	}

	//! atrybuty textArea sa ustawiane przy update, nie od razu po odczytaniu transform.scale przy OnEnable
	void Update ()
	{
		if (initializeDelay > 0)
		{
			initializeDelay--;
			if (initializeDelay <= 0)
			{
                Initialize();
            }
		}
		if (selected)
        {
			if (MUI_Input.WasNowClickDown())
			{
				// The counter is reset by Click, so a press within three updates of opening the
				// field cannot close it through this outside-click check.
				if (updatesSinceClick > 3)
				{
					if (!MUI_Input.IsWithinObject(transform))
					{
						CloseKeyboard();
					}
				}
			}
		}
		if (textMeshCursor != null)
		{
			// Keeps the cursor visible while arrow keys were used within two repeat intervals (0.3
			// s with the default scrollSpeed).
			bool forceBlink = Time.unscaledTime - lastScrollKeyTime < scrollSpeed * 2;
			
			if (Time.unscaledTime - cursorSetBlinkTime > 0
				|| forceBlink)
			{
				textMeshCursor.gameObject.SetActive(!textMeshCursor.gameObject.activeSelf || forceBlink);
				// cursorSetBlinkTime holds the next toggle time: 0.8 s after showing, 0.6 s after
				// hiding.
				cursorSetBlinkTime = Time.unscaledTime + (textMeshCursor.gameObject.activeSelf ? cursorBlinkOnTime : cursorBlinkOffTime);				
			}
		}
		
		updatesSinceClick++;
    }

    void Initialize()
	{
        if (initialized)
        {
	        return;
        }
        initialized = true;
        
        SetText(textVal, 0);
    }

	void OnDisable()
	{
		CloseKeyboard();
	}

	void OnDestroy()
	{
		CloseKeyboard();
	}

	void Down()
	{
		// Resets the counter that Update compares with 3 before closing on outside clicks.
		updatesSinceClick = 0;
	}

	/// <summary>
	/// Looks only at direct children and returns the first MUI_Show_ScreenKeyboard found, or null.
	/// </summary>
	protected MUI_Show_ScreenKeyboard GetShowKbdComponent(GameObject go)
	{
        foreach (Transform t in go.transform)
        {
            MUI_Show_ScreenKeyboard c = t.GetComponent<MUI_Show_ScreenKeyboard>();
            if (c != null)
            {
                return c;
            }
        }
        return null;
    }

	void Click()
	{
        updatesSinceClick = 0;

        // While already editing, a click only records its position; the running coroutine converts
        // it to a cursor index on its next pass.
        if (selected)
        {
            setClickCursorPos.x = MUI_Input.hitPointMUI.x - textMesh.transform.position.x;
            setClickCursorPos.y = MUI_Input.hitPointMUI.y - textMesh.transform.position.y;
        }
		else
		{
            // Editing starts with the cursor at index 0.
            StartCoroutine(ReadKbdInputCoroutine(0));
        }
	}
	

	protected void CloseKeyboard()
	{
        // When not selected this does nothing. selected is cleared before SetText so the edit loop
        // exits, and the cursor is destroyed first so SetText redraws without placing it.
        if (selected)
		{
            if (touchKeyboard != null)
            {
                touchKeyboard.active = false;
                touchKeyboard = null;
            }

            selected = false;
            DestroyCursor();
            SetText(textVal, 0);

			if (currentInputOwner == this)
			{
				currentInputOwner = null;
			}
		}
	}

    protected static MUI_MultilineInputText currentInputOwner = null;

    public static MUI_MultilineInputText GetCurrent()
    {
        return currentInputOwner;
    }


	public string GetText()
	{
		return textVal;
	}

	/// <summary>
	/// Converts the field size W and H into world units by multiplying by the localScale of every
	/// ancestor, e.g. W=4 under scales 0.5 and 2 gives 4. The measurements below rerun only when
	/// that scaled width differs from the last call; a height change alone does not remeasure.
	/// </summary>
	public void UpdateTextProperties()
    {
        MUI_setup_TextArea settings = textMesh.gameObject.GetComponent<MUI_setup_TextArea>();
        if (settings)
        {
            textMeshFieldWidth = textMeshFieldWidthScaled = settings.W;
            textMeshFieldHeight = textMeshFieldHeightScaled = settings.H;
            for (Transform parent = settings.transform.parent; parent; parent = parent.parent)
            {
                textMeshFieldWidthScaled *= parent.localScale.x;
                textMeshFieldHeightScaled *= parent.localScale.y;
            }
        }
        else
        {
            textMeshFieldWidth = 10;
            Debug.LogError("MUI_setup_TextArea required for text size");
        }

        if (textMeshFieldWidthScaled == lastScaleX)
        return;
        lastScaleX = textMeshFieldWidthScaled;

        dictCharWidth.Clear();
        string oldText = textMesh.text;
        maxLinesCount = 0;

        // Counts lines that fit: "y" is one line, and each pass that still fits adds a line, so if
        // two lines fit and three do not, the count ends at 2. The search stops at 100.
        textMesh.text = "y";
        do
        {
            if (textMeshRenderer.bounds.size.y > textMeshFieldHeightScaled)
            {
                break;
            }
            textMesh.text += "\ny";
            maxLinesCount++;
        }
        while (maxLinesCount < 100);

        // At least one line is kept even when none fits.
        if (maxLinesCount == 0)
        {
            maxLinesCount = 1;
        }

        linePosY = new float[maxLinesCount];
        textMesh.text = ".";
        for (int i = 0; i < maxLinesCount; i++)
        {
            linePosY[i] = textMeshRenderer.bounds.min.y - textMesh.transform.position.y;
            textMesh.text += "\n.";
        }

        // The measurements overwrite textMesh.text, so the shown text is put back.
        textMesh.text = oldText;

        if (onConfig != null) onConfig();
    }

	public int GetMaxLines()
	{
		return maxLinesCount;
	}

	public int GetCursorLine()
	{
		return GetCursorLine(cursorPos);
	}
	
	public bool IsFocused()
	{
        return textMeshCursor != null;
	}

	public int GetCursorLine(int pos)
	{
		int lenSum = 0;
        for (int i = 0; i < textLines.Length; i++)
		{
			lenSum += textLines[i].Length;
			if (pos < lenSum)
			{
				return i;
			}
		}
		return textLines.Length - 1;
    }

	/// <summary>
	/// Sums the lengths of the earlier lines; a line number past the end gives the full text
	/// length.
	/// </summary>
	public int GetLineStartCharIndex(int line)
	{
		int lenSum = 0;
        line = Mathf.Min(line, textLines.Length);
		for (int i = 0; i < line; i++)
		{
			lenSum += textLines[i].Length;
		}
		return lenSum;
	}

	public Vector2 GetScale()
	{
		return transform.lossyScale;
	}

	//! \return pozycja kursora w indeksowaniu pozycji w linii
	public int GetCursorPosInLine()
	{
		return cursorPos - GetLineStartCharIndex(GetCursorLine());
	}

	public int GetCursorPosInLine(int pos)
	{
		return pos - GetLineStartCharIndex(GetCursorLine(pos));
	}

	public string[] GetLines()
	{
		return textLines;
	}

	public float[] GetLinesY()
	{
		return linePosY;
	}

	public void SetLinesY(float[] lineY)
	{
		// UpdateTextProperties replaces these offsets again whenever the scaled width changes.
		linePosY = lineY;
	}

	public void SetCursorPosition(Vector2 pos)
	{
        setClickCursorPos = pos;
    }

	public void SetText(string text)
	{
        SetText(text, 0);
    }

    /// <summary>
    /// cursorAtLine names a line on which to draw the cursor when cursorPos falls on the start of
    /// the following line; ensureVisible asks a parent MUI_ClippedScroll to scroll to the cursor.
    /// </summary>
    public void SetText(string text, int newCursorPos, int cursorAtLine = -1, bool ensureVisible = true)
	{
	    if (LimitCharacters != -1) text = text.Substring(0, math.min(text.Length, LimitCharacters));

		textVal = text;
        cursorPos = newCursorPos;

        if (!initialized)
        {
            return;
        }

        UpdateTextProperties();

        cursorPos = Mathf.Clamp(cursorPos, 0, textVal.Length);

        var oldTextLines = textLines;
        textLines = wrapToLines(textVal, textMeshFieldWidthScaled);

		// Drops one character at a time from the end and rewraps until the lines fit, then clamps
		// the cursor to the shorter text.
		if (limitTextToArea && textLines.Length > maxLinesCount)
		{
			while (textLines.Length > maxLinesCount)
			{
				textVal = textVal.Substring(0, textVal.Length - 1);
				textLines = wrapToLines(textVal, textMeshFieldWidthScaled);
			}
		    cursorPos = Mathf.Clamp(cursorPos, 0, textVal.Length);
		}
        int cursorLine = GetCursorLine();
        if (textLines.Length > maxLinesCount)
        {
			lastLineIndex = firstLineIndex + maxLinesCount - 1;
			if (cursorLine < firstLineIndex)
			{
				int dif = cursorLine - firstLineIndex;
				firstLineIndex += dif;
				lastLineIndex += dif;
			}
			if (cursorLine > lastLineIndex)
			{
				int dif = cursorLine - lastLineIndex;
				firstLineIndex += dif;
				lastLineIndex += dif;
			}
			// Pulls the window back when it runs past the last line, e.g. after text was deleted.
			while (lastLineIndex >= textLines.Length)
			{
                firstLineIndex--;
                lastLineIndex--;
            }
        }
        else
        {
            firstLineIndex = 0;
            lastLineIndex = textLines.Length - 1;
		}
		cursorAtEndLine = false;
		if (textMeshCursor != null)
		{
			Vector3 pos = textMesh.gameObject.transform.position;
			float localX = 0;
			int posInLine = GetCursorPosInLine();
			// Draws an end-of-line cursor: with lines "hello " and "world", cursorPos 6 and
			// cursorAtLine 0, the cursor sits after "hello " instead of before "world".
			if (cursorAtLine >= 0 && cursorLine == cursorAtLine + 1 && posInLine == 0)
			{
				cursorLine = cursorAtLine;
				posInLine = textLines[cursorLine].Length;
				cursorAtEndLine = true;
			}

            for (int i = 0; i < posInLine; i++)
            {
                localX += GetCharWidth(textLines[cursorLine][i], false);
			}
			// Centers the "|" glyph on the character boundary.
			pos.x += localX - cursorSize / 2;
			// The first visible line stays at the textMesh origin; later lines drop to the bottom
			// of the previous visible line.
			if (cursorLine > firstLineIndex)
				pos.y += linePosY[cursorLine - firstLineIndex - 1];
			textMeshCursor.transform.position = pos;
			
			MUI_ClippedScroll ch = gameObject.GetComponentInParent<MUI_ClippedScroll>();

		    if (ch != null && ensureVisible)
			{
				Renderer r = textMeshCursor.GetComponent<Renderer>();
				ch.EnsureVisible(r.bounds.min);
				ch.EnsureVisible(r.bounds.max);
            }
        }

        string txt = "";
        int newLines = 0;
        // Lines ending in '\n' carry their own break; a '\n' is added only after soft-wrapped
        // lines, and newLines counts those added breaks.
        for (int i = firstLineIndex; i <= lastLineIndex; i++)
        {
            if (txt.Length > 0 && txt[txt.Length - 1] != '\n')
            {
                txt += "\n";
                newLines += 1;
            }
            txt += textLines[i];
        }

		SetTextMesh(txt);

        if (textChanged != null)
            textChanged(textVal);
		
		// Same line count but more than one changed line, or a different line count, sets -1 so
		// the check below fires linesChanged.
		if (oldTextLines != null && oldTextLines.Length == textLines.Length)
		{
			int countChg = 0;
			for (int i = 0; i < textLines.Length; i++)
			{
				if (textLines[i] != oldTextLines[i])
				{
					countChg++;
				}
			}
			if (countChg > 1) 
			{
				lastNewLinesCount = -1;
			}
		}
		else
			lastNewLinesCount = -1;
			
		if (lastWrapLinesCount != textLines.Length || lastNewLinesCount != newLines)
		{
			lastWrapLinesCount = textLines.Length;
			lastNewLinesCount = newLines;
			if (linesChanged != null)
				linesChanged();
		}
	}

	private void SetTextMesh(string txt) {
		textMesh.text = txt;
		// The hint is shown only while the visible text is empty.
		if (emptyTextTip != null) {
			emptyTextTip.gameObject.SetActive(txt.Length == 0);
		}
	}

	/// <summary>
	/// Measures by putting the character alone into textMesh and reading the renderer width, then
	/// caches it. A space is the gap inside "a a": if "a" is 0.5 wide and "a a" is 1.3, the space
	/// is 0.3. With restoreOldText false the probe text stays in textMesh, so callers set or
	/// restore textMesh.text afterwards.
	/// </summary>
	protected float GetCharWidth(char c, bool restoreOldText)
	{
        if (dictCharWidth.ContainsKey(c))
        {
            return (float)dictCharWidth[c];
        }
        string oldText = "";
        if (restoreOldText)
        {
            oldText = textMesh.text;
        }
        float result = 0;
		if (c == ' ')
		{
			textMesh.text = "a";
			float w1 = textMeshRenderer.bounds.size.x;
			
			textMesh.text = "a a";
			result = textMeshRenderer.bounds.size.x - 2 * w1;
		}
		else
        {
            textMesh.text = c.ToString();
            result = textMeshRenderer.bounds.size.x;
		}
        dictCharWidth.Add(c, result);
        
        if (restoreOldText)
        {
            textMesh.text = oldText;
        }
        return result;
	}
	
	/// <summary>
	/// Plain sum of per-character widths; only the last character's measurement asks for the old
	/// text to be put back.
	/// </summary>
	protected float GetTextWidth(string txt, bool restoreOldText)
	{
		float result = 0;
		for (int i = 0; i < txt.Length; i++)
		{
			result += GetCharWidth(txt[i], restoreOldText && (i == txt.Length - 1));
		}
		return result;
	}

	/// <summary>
	/// Clones the textMesh object with the same parent and scale so the "|" glyph matches the text
	/// size; its width is kept to center the cursor, and it starts hidden until Update's blink
	/// shows it.
	/// </summary>
	protected void CreateCursor()
	{
		if (textMeshCursor != null)
		{
			return;
		}

		textMeshCursor = Instantiate(textMesh.gameObject, textMesh.gameObject.transform.position, textMesh.gameObject.transform.rotation).GetComponent<TextMesh>();
		textMeshCursor.gameObject.name = "Cursor";
		textMeshCursor.gameObject.transform.parent = textMesh.gameObject.transform.parent;
		textMeshCursor.gameObject.transform.localScale = textMesh.gameObject.transform.localScale;
		
		textMeshCursor.text = "|";
		cursorSize = textMeshCursor.gameObject.GetComponent<Renderer>().bounds.size.x;
		textMeshCursor.gameObject.SetActive(false);
	}

	protected void DestroyCursor()
	{
		if (textMeshCursor != null)
		{
			Destroy(textMeshCursor.gameObject);
			textMeshCursor = null;
		}
	}

    IEnumerator ReadKbdInputCoroutine(int initCursorPos)
	{
        // Takes editing over from any other instance before this one becomes the owner.
        if (currentInputOwner != null)
        {
            currentInputOwner.CloseKeyboard();
        }
        
        if (skipNextReadFrame)
        {
            skipNextReadFrame = false;
            yield return new WaitForEndOfFrame();
		}

		// Kept so a cancelled touch-screen keyboard can restore the text and cursor.
		string oldText = textVal;
		int oldCursorPos = cursorPos;

        selected = true;
        if (currentInputOwner != this)
        {
            currentInputOwner = this;

            if (onFocus != null) 
                onFocus(this);
        }

        CreateCursor();
		
		if (initCursorPos < 0)
		{
			initCursorPos = 0;
		}

		if (initCursorPos > textVal.Length)
		{
			initCursorPos = textVal.Length;
        }
        // Clamps the start index to the text and redraws with the cursor, without scrolling a
        // parent view.
        SetText(textVal, initCursorPos, -1, false);
		
		if (MUI_InputText.TouchScreenKeyboardSupported)
		{
			string placeholderText = "";
			if (touchScreenKbdPlaceholderText.Length > 0 && CloudSave_GameInterface.instance != null)
			{
				placeholderText = CloudSave_GameInterface.instance.TranslateText(touchScreenKbdPlaceholderText);
			}
			
			TouchScreenKeyboard.hideInput = hideTouchScreenKbdInput;
			// Opens the touch-screen keyboard with the current text; after a 0.3 s wait the
			// current text is assigned to it again.
			touchKeyboard = TouchScreenKeyboard.Open(textVal, TouchScreenKeyboardType.Default, false, true, false, false, placeholderText);
			
			yield return new WaitForSeconds(.3f);
			
			if (touchKeyboard != null)
				touchKeyboard.text = textVal;
		}

        // With a visible touch keyboard the field waits until it closes and accepts its text only
        // when the status is Done. Otherwise the loop below rebuilds the text every frame.
        if (touchKeyboard != null && !hideTouchScreenKbdInput)
		{
			while (selected && touchKeyboard.active)
				yield return null;
			if (touchKeyboard != null && touchKeyboard.status == TouchScreenKeyboard.Status.Done)
			{
				SetText(touchKeyboard.text, 0);
			}
		}
		else
		{
			bool stop = false;
			while (selected
				   && !stop
				   && (touchKeyboard == null ||touchKeyboard.active))
            {
            	string txt = textVal;
				int cPos = cursorPos;

				bool isScrollKey = false;
				int cursorAtLine = -1;
				if (touchKeyboard != null)
				{
					// A hidden-input touch keyboard supplies the whole text, and the cursor is put
					// at its end.
					txt = touchKeyboard.text;
					cPos = txt.Length;
				}
				else
				{
					string input = "";
    				input += Input.inputString;
    				// Line breaks are removed from typed input; only the Return key branch below
    				// inserts '\n'.
    				input = input.Replace("\r", "");
    				input = input.Replace("\n", "");
    				
					if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
                    {
                        if (Input.GetKeyDown(KeyCode.V))
                        {
                            // Pasted clipboard text joins the typed input, so it is inserted at
                            // the cursor like typed characters and its line breaks are skipped in
                            // the loop below.
                            input += ClipboardHelper.clipBoard;
                        }
                    }
                    if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
                    {
						if (Input.GetKeyDown(KeyCode.C))
                        {
                            // Ctrl+C copies the whole text; there is no selection.
                            ClipboardHelper.clipBoard = text;
                        }
                    }
                    
					foreach (char c in input)
                    {                        
                        // A backquote is ignored within 0.2 s of OnEnable.
                        if (c == '`' && (Time.unscaledTime - showTime) < 0.2f)
                            continue;

                        if (c == '\r' || c == '\n')
                        {
                            continue;
                        }
                        // Character code 8 is backspace and removes the character before the
                        // cursor.
                        if (c == 8)
                        {
                            if (cPos > 0)
                            {
                                txt = txt.Substring(0, cPos - 1) + txt.Substring(cPos);
                                cPos--;
                            }
                            continue;
                        }
                        txt = txt.Substring(0, cPos) + c + txt.Substring(cPos);
                        cPos++;
                    }

                    // The key branches form one else-if chain, so at most one of these keys is
                    // handled per frame, Delete first.
                    if (Input.GetKeyDown(KeyCode.Delete))
                    {
                        if (cPos < txt.Length)
                        {
                            txt = txt.Substring(0, cPos) + txt.Substring(cPos + 1);
                        }
                    }
                    else if (Input.GetKeyDown(KeyCode.Return))
                    {
                        txt = txt.Substring(0, cPos) + "\n" + txt.Substring(cPos);
                        cPos++;
                    }
                    else if (Input.GetKeyDown(KeyCode.LeftArrow) || (Input.GetKey(KeyCode.LeftArrow) && Time.unscaledTime - lastScrollKeyTime > scrollSpeed))
                    {
	                    lastScrollKeyTime = Time.unscaledTime;
                        if (cPos > 0)
                        {
                            cPos--;
                            // At the start of a wrapped line the first Left press keeps the index
                            // and only moves the drawn cursor to the end of the previous line.
                            // With lines "ab " and "cd" and cursor 3, cPos returns to 3 with
                            // cursorAtLine 0; the next press, with cursorAtEndLine true, moves to
                            // 2.
                            if (!cursorAtEndLine && GetCursorPosInLine(cPos + 1) == 0)
                            {
		                        cursorAtLine = GetCursorLine(cPos);
                                cPos++;
								isScrollKey = true;
                            }
                        }
                    }
                    else if (Input.GetKeyDown(KeyCode.RightArrow) || (Input.GetKey(KeyCode.RightArrow) && Time.unscaledTime - lastScrollKeyTime > scrollSpeed))
                    {
	                    lastScrollKeyTime = Time.unscaledTime;
                        if (cPos < txt.Length)
                        {
							// From an end-of-line cursor, Right keeps the index and only redraws
							// at the start of the next line; isScrollKey forces that redraw.
							if (cursorAtEndLine) 
							{
								isScrollKey = true;
								cursorAtEndLine = false;
							}
							else {
	                            cPos++;
	                            // Landing on a line start first shows the cursor at the end of the
	                            // previous line, e.g. 2 to 3 with lines "ab " and "cd".
	                            if (GetCursorPosInLine(cPos) == 0)
	                            {
			                        cursorAtLine = GetCursorLine(cPos - 1);
	                            }
							}
                        }
                    }
                    else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) || (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow)) && Time.unscaledTime - lastScrollKeyTime > scrollSpeed)
                    {
	                    lastScrollKeyTime = Time.unscaledTime;
                        int line = GetCursorLine();
                        int linePos = line;
                        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKey(KeyCode.UpArrow))
							linePos--;
						else
							linePos++;
                        // Up on the first line goes to index 0; Down on the last line goes to the
                        // end of that line.
                        if (linePos < 0)
							cPos = 0;
						else if (linePos >= textLines.Length)
						{
							cPos = GetLineStartCharIndex(line) + textLines[line].Length;
						}
						else
						{
							// Measures the cursor's x in its line, then walks the target line
							// until the running width passes it and picks the nearer boundary.
							// Example: x 0.9 and widths 0.4 each: at the third char 1.2 > 0.9, and
							// 0.8 is nearer, so the cursor lands after two characters.
							float curPos = 0;
							for (int i = 0; i < GetCursorPosInLine(); i++)
							{
	                            curPos += GetCharWidth(textLines[line][i], false);
							}
							
							float nextCPos = 0;
							float prevCPos = 0;
							
							//! Nie licz newLine jako znak w linii - np tekst:
							//! 01 34 678
							//! |
							//! jeżeli przejdziesz w dół wtedy, chociaż masz 3 litery, kursor idzie za \n 
							var lenTxt = textLines[linePos].Length;
							if (lenTxt > 0 && textLines[linePos][lenTxt - 1] == '\n')
							{
								--lenTxt;
							}
							
							int lastIndex = 0;
							for (lastIndex = 0; lastIndex < lenTxt; lastIndex++)
							{
	                            nextCPos += GetCharWidth(textLines[linePos][lastIndex], false);
								if (nextCPos > curPos)
								{
									if (Mathf.Abs(prevCPos - curPos) < Mathf.Abs(nextCPos - curPos))
									{
										lastIndex--;
									}
									break;
								}
								prevCPos = nextCPos;
							}
							// If no character passes x, lastIndex equals lenTxt and the cursor
							// goes to the end of the target line.
							cPos = GetLineStartCharIndex(linePos) + Mathf.Min(lastIndex + 1, lenTxt);
						}
                    }
                    else if (Input.GetKeyDown(KeyCode.Home))
                    {
	                    // An end-of-line cursor is drawn on the previous line, so Home goes to
	                    // that line's start.
	                    if (cursorAtEndLine)
	                    {
		                    if (GetCursorLine() > 0)
		                    {
			                    cPos = GetLineStartCharIndex(GetCursorLine() - 1);
		                    }
		                    else {
			                    cPos = 0;
		                    }
	                    }
	                    else {
		                    cPos = GetLineStartCharIndex(GetCursorLine());
	                    }
                    }
                    else if (Input.GetKeyDown(KeyCode.End))
                    {
	                    if (!cursorAtEndLine)
	                    {
		                    int line = GetCursorLine();
		                    // Goes to the end of the line without its trailing '\n'; cursorAtLine
		                    // keeps the cursor drawn on this line when that index is the next
		                    // line's start.
		                    cPos = GetLineStartCharIndex(line) + textLines[line].TrimEnd('\n').Length;
		                    cursorAtLine = line;
	                    }
                    }
                }

				if (setClickCursorPos.x >= 0)
				{
					int l = 0;
					// Picks the first visible line whose bottom lies below the click height,
					// clamps to the last visible line, then offsets by the scroll window.
					for(l = 0; l < linePosY.Length; l++)
					{
						if (setClickCursorPos.y > linePosY[l])
						{
							break;
						}
					}
					if (l >= linePosY.Length)
					{
						l = linePosY.Length - 1;
					}
					l = l + firstLineIndex;
					// A click below the last line puts the cursor at the end of the text.
					if (l >= textLines.Length)
					{
						l = textLines.Length - 1;
						cPos = GetLineStartCharIndex(l) + textLines[l].Length;
					}
					else
					{
						int lenTxt = textLines[l].Length;
						if (lenTxt > 0 && textLines[l][lenTxt - 1] == '\n')
						{
							--lenTxt;
						}
						float nextCPos = 0;
						float prevCPos = 0;
						int i = 0;
						for (i = 0; i < lenTxt; i++)
						{
                            nextCPos += GetCharWidth(textLines[l][i], false);
							if (nextCPos > setClickCursorPos.x)
							{
								if (Mathf.Abs(prevCPos - setClickCursorPos.x) < Mathf.Abs(nextCPos - setClickCursorPos.x))
								{
									i--;
								}
								break;
							}
							prevCPos = nextCPos;
						}
						cPos = GetLineStartCharIndex(l) + Mathf.Min(i + 1, lenTxt);
					}
					// Clicking past the end of a soft-wrapped line shows the cursor at the end of
					// that line.
					cursorAtLine = l;
					
					// Back to the "no pending click" state.
					setClickCursorPos.x = -1;
					setClickCursorPos.y = -1;
				}
				// isScrollKey covers moves that change only how the cursor is drawn, not its
				// index.
				if ((txt != textVal || cPos != cursorPos)
					|| isScrollKey)
				{
					SetText(txt, cPos, cursorAtLine);
				}

                yield return null;
			}
			// Only a hidden-input touch keyboard reaches this branch; cancelling it restores the
			// text and cursor from when editing began.
			if (touchKeyboard != null && touchKeyboard.status == TouchScreenKeyboard.Status.Canceled)
			{
				SetText(oldText, oldCursorPos);
			}
		}
		// Runs when the loop ends; if editing was already closed elsewhere, CloseKeyboard does
		// nothing.
		CloseKeyboard();
    }

    //! Na wejściu (w tym wewnątrz) zdanie (bez \n nie będzie rozdzielać)
	private string[] wrapToLines(string text, float wantedWidth)
	{
		var lines = new System.Collections.Generic.List<string>();

		var strs = text.Split('\n');
		for (int i = 0; i < strs.Length; i++)
        {
            if (i < strs.Length - 1)
                strs[i] += "\n";
			wrapToLines(strs[i], wantedWidth, lines);
		}

		int sumLen = 0;
		for (int i = 0; i < lines.Count; i++)
		{
			sumLen += lines[i].Length;
		}
		if (sumLen != text.Length)
			Debug.LogError("Wrong length len=" + sumLen + " != " + text.Length);

		return lines.ToArray();
	}

	void wrapToLines(string s, float w, System.Collections.Generic.List<string> retLines)
	{
		// Wraps only when MUI_data.lineBreakCH is set or more than half of the characters are
		// ASCII letters; "12ab" has 2 of 4 and stays one line.
		bool latinShaped = MUI_data.lineBreakCH;
		if (!latinShaped)
        {
            int cntc = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] >= 'a' && s[i] <= 'z'
                    ||s[i] >= 'A' && s[i] <= 'Z')
                {
                    cntc++;
                }
            }
            if (cntc > s.Length / 2)
            {
                latinShaped = true;
            }
        }
        
		if (!latinShaped)
		{
			retLines.Add(s);
			return;
		}

		// An empty paragraph or zero width still adds one line, so blank lines keep their place.
		if (w == 0 || s.Length <= 0)
		{
			retLines.Add(s);
			return;
		}

		char[] chars = s.ToCharArray();
		
		float cw = 0;
		float lastWordLen = 0;
		float lineLength = 0;
		string word = "";
		string line = "";

		string oldTxt = textMesh.text;
		// Greedy word wrap in which the loop runs one extra step with a virtual space to flush the
		// last word. A word that does not fit starts a new line, and a word wider than the field
		// gets its own line. A space that no longer fits begins the next word.
		for (int i = 0; i <= chars.Length; i++) {
			char c;
			if (i < chars.Length)
            {
				c = chars[i];
            }
			else
            {
                c = ' ';
            }

			cw = GetCharWidth(c, false);

			if (c == ' ') {
				if (lineLength + lastWordLen < w)
				{
					lineLength += lastWordLen;
					line += word;
				}
				else
				{
					lineLength = lastWordLen;
					if (line.Length > 0) retLines.Add(line);
					
					line = word;
				}

				word = "";
				lastWordLen = 0;
				
				if (i < chars.Length && lineLength + cw < w)
				{
					line += c.ToString();
					lineLength += cw;
					continue;
				}
			}
			
			word += c.ToString();
			lastWordLen += cw;
		}
		if (line.Length > 0) retLines.Add(line);
		// Puts back textMesh text overwritten by width measurements.
		textMesh.text = oldTxt;
	}
}
