  /*
   * A single-line text field drawn with a TextMesh. Clicking it starts ReadKbdInputCoroutine,
   * which takes characters from the physical keyboard, a touch-screen keyboard, or an owning
   * on-screen keyboard, and keeps the text split into textBeforeCursor and textAfterCursor around
   * the cursor. SetText redraws the visible slice: it scrolls with firstVisibleTextIndex, trims
   * the text to the field width, places a cloned "|" cursor mesh, fires OnTextChanged and
   * refreshes the size counter. Character widths are measured by rendering each character into the
   * TextMesh and are then cached. A static currentInputOwner closes the previous field when
   * another one starts editing, and SetText only stores the value until Initialize has run from
   * Update.
   */
  using UnityEngine;
  using System.Collections;


public class MUI_InputText : MonoBehaviour {
        /// <summary>
        /// The visible field, which must be left-aligned and carry a MUI_setup_TextArea. It is also
        /// used as a scratch surface for measuring character widths, so its text is overwritten
        /// during measuring and rewritten afterwards.
        /// </summary>
        public TextMesh textMesh;
        /// <summary>
        /// Shown only while the displayed slice of text is empty.
        /// </summary>
        public TextMesh emptyTextTip;
        /// <summary>
        /// When set, a click is forwarded to a MUI_Show_ScreenKeyboard child of this object or of
        /// its parent, if one is found. This needs touch keyboard support or a controller click;
        /// otherwise input is read directly.
        /// </summary>
        public bool onlySoftwareKeyboard = false;
        public bool emailInput = false; 
        public bool passwordInput = false;
        /// <summary>
        /// Copied into TouchScreenKeyboard.hideInput. When true, the coroutine reads the touch
        /// keyboard text every frame instead of waiting for the keyboard to close.
        /// </summary>
        public bool hideTouchScreenKbdInput = false;

        /// <summary>
        /// When non-empty and the CloudSave_GameInterface instance exists, this is passed through
        /// TranslateText before being shown as the touch keyboard placeholder.
        /// </summary>
        public string touchScreenKbdPlaceholderText = "";

        /// <summary>
        /// Zero disables both the counter and the exceeded check. Longer text is still accepted; it
        /// is only flagged by colour and IsSizeLimitExceeded.
        /// </summary>
        public int sizeLimit = 0;
        public TextMesh textSizeLimit;
        public Color colorSizeLimitExceeded = new Color(1.0f, 0.0f, 0.0f, 1.0f);


        protected Renderer tmr;
        /// <summary>
        /// Non-null when this field is the input line of an on-screen keyboard. Characters then
        /// arrive through AddScreenKeyboardInput, Return goes to the owner's OnInputEnter, and
        /// clicks elsewhere do not end editing.
        /// </summary>
        protected MUI_ScreenKeyboard screenKeyboardOwner = null;
        protected bool allowInputInScreenKeyboard = false;
        /// <summary>
        /// Filled by AddScreenKeyboardInput and drained once per frame by the coroutine when no
        /// touch keyboard is open.
        /// </summary>
        protected string screenKeyboardInput = "";
        protected bool initialized = false;
        protected bool selected = false;
        /// <summary>
        /// Counts Update calls since the last Click or Down. Update only closes the field on a new
        /// click once this passes 3, so the press that opened it is not taken as a click elsewhere.
        /// </summary>
        protected int updatesSinceClick = 0;
        protected TouchScreenKeyboard touchKeyboard = null;
        protected TextMesh textMeshCursor = null;
        /// <summary>
        /// World width of the "|" glyph, used to centre the cursor on the gap between characters.
        /// </summary>
        protected float cursorSize = 0;
        /// <summary>
        /// Time at which the cursor's visibility next flips.
        /// </summary>
        protected float cursorSetBlinkTime = 0.0f;
        protected float cursorBlinkOnTime = 0.8f;
        protected float cursorBlinkOffTime = 0.6f;
        /// <summary>
        /// A held arrow key repeats every scrollSpeed seconds, and the cursor stays visible for 2 *
        /// scrollSpeed after each move.
        /// </summary>
        protected float lastScrollKeyTime = 0.0f;
        protected float scrollSpeed = 0.15f;
        protected string textVal = "";
        /// <summary>
        /// While editing, textBeforeCursor + textAfterCursor is the whole text and the cursor sits
        /// at the split.
        /// </summary>
        protected string textBeforeCursor = "";
        protected string textAfterCursor = "";
        /// <summary>
        /// Index into the displayed (possibly masked) text of the first visible character; this is
        /// the horizontal scroll.
        /// </summary>
        protected int firstVisibleTextIndex = 0;
        /// <summary>
        /// Set by a click on an already selected field and consumed by the coroutine on its next
        /// frame, which turns the world x in clickCursorHitPoint into a cursor index.
        /// </summary>
        protected bool doClickCursorPos = false;
        protected float clickCursorHitPoint = 0.0f;
        /// <summary>
        /// Update counts this down and calls Initialize when it reaches zero; with 1 that happens
        /// on the first Update.
        /// </summary>
        protected int initializeDelay = 1;
        /// <summary>
        /// World-space width available for text. 10 is used only when no MUI_setup_TextArea is
        /// found.
        /// </summary>
        protected float textMeshFieldWidth = 10.0f;
        /// <summary>
        /// Maps a char to its measured float width. Entries are added but never removed, so a width
        /// measured once is reused for the component's lifetime.
        /// </summary>
        protected System.Collections.Hashtable dictCharWidth = new System.Collections.Hashtable();
        /// <summary>
        /// Set on enable; a backquote typed within 0.2 s after this is ignored.
        /// </summary>
        protected float showTime = 0.0f;
        /// <summary>
        /// Counter colour captured in Awake and restored while the text is within the limit.
        /// </summary>
        protected Color colorSizeLimitOrg;

        public static bool TouchScreenKeyboardSupported
        {
            get
            {
                // Reports no support on Windows Store even where Unity reports support.
                return TouchScreenKeyboard.isSupported && !Platform.winStore;
            }
        }


        public delegate void TextChanged( string text );
        /// <summary>
        /// Called from SetText after initialization with the full unmasked text, including
        /// re-renders where the text did not change, such as closing the field.
        /// </summary>
        public TextChanged OnTextChanged;

        public string text
        {
            get
            {
                return textVal;
            }
            set
            {
                // The setter puts the cursor at the end of the new text.
                SetText(value, value.Length);
            }
        }

        public void SetIsInputOfScreenKeyboard(MUI_ScreenKeyboard owner)
        {
            screenKeyboardOwner = owner;
        }

        /// <summary>
        /// Lets a field owned by an on-screen keyboard also read the physical keyboard and open the
        /// touch keyboard.
        /// </summary>
        public void SetAllowInputInScreenKeyboard()
        {
            allowInputInScreenKeyboard = true;
        }

        /// <summary>
        /// The queued character is picked up by the coroutine on its next frame, ahead of any
        /// physical keyboard input from that frame.
        /// </summary>
        public void AddScreenKeyboardInput(char c)
        {
            if (screenKeyboardOwner == null)
            {
                Debug.LogError("AddScreenKeyboardInput - only for InputOfScreenKeyboard");
            }

            screenKeyboardInput += c;
        }

        /// <summary>
        /// Passing true opens editing through Click unless the field is already selected. Passing
        /// false closes it, and the coroutine then leaves its loop because selected is false.
        /// </summary>
        public void SetKeyboardInputActive(bool active)
        {
            if (active)
            {
                if (!selected)  // if we are in selected mode, MUI_Input.WasNowClickDown will reselecting us
                { 
                    Click();
                }
            }
            else
            {
                CloseKeyboard();
            }
        }

        void Awake()
        {
            // GetCharWidth reads this renderer's bounds to measure characters.
            tmr = textMesh.GetComponent<Renderer>();
            MUI_setup_TextArea txtArea = textMesh.gameObject.GetComponent<MUI_setup_TextArea>();
            if (txtArea)
            {
                // Only the component is disabled; Initialize still reads its W.
                txtArea.enabled = false;
            }
            else
            {
                Debug.LogError("MUI_setup_TextArea required for text size");
            }

            if (textSizeLimit != null)
            {
                // Captured here, before UpdateSizeLimit can recolour the counter.
                colorSizeLimitOrg = textSizeLimit.color;
            }
        }

        void Start()
        {
            if (textMesh.alignment != TextAlignment.Left)
            {
                Debug.LogError("textMesh - Alignment - supportowany tylko Left, inne nie mają sensu");
            }

            // Runs before Initialize, so SetText only stores textVal here; Initialize renders it
            // later.
            SetText(textVal, textVal.Length);
        }

        void OnEnable()
        {
            showTime = Time.time;
        }

        void Update()
        {
            // Initialize is also guarded by its own flag, so it runs once.
            if (initializeDelay > 0)
            {
                initializeDelay--;
                if (initializeDelay <= 0)
                {
                    Initialize();
                }
            }

            // A new click anywhere after more than three frames ends editing, unless a screen
            // keyboard owns the field. Down and Click reset the counter, so clicks on this field
            // do not trigger it.
            if (selected && MUI_Input.WasNowClickDown() && updatesSinceClick > 3 && screenKeyboardOwner == null) // all Platforms
            {
                CloseKeyboard();
            }


            if (textMeshCursor != null)
            {
                // The cursor is forced on while arrow keys moved it within the last 2 *
                // scrollSpeed seconds.
                bool forceShowCursor = Time.time - lastScrollKeyTime < 2.0f * scrollSpeed;

                if ((Time.time - cursorSetBlinkTime) > 0 || forceShowCursor)
                {
                    // The cursor flips when its time is up, or stays on when forced. It then waits
                    // 0.8 s if visible and 0.6 s if hidden.
                    textMeshCursor.gameObject.SetActive( !textMeshCursor.gameObject.activeSelf || forceShowCursor );
                    cursorSetBlinkTime = Time.time + (textMeshCursor.gameObject.activeSelf ? cursorBlinkOnTime : cursorBlinkOffTime);
                }
            }

            updatesSinceClick++;
        }

        /// <summary>
        /// World field width is W multiplied by the localScale.x of every ancestor of the TextArea,
        /// but not by its own scale. For example, W = 4 with a parent at 0.5 and a grandparent at 2
        /// gives 4.
        /// </summary>
        void Initialize()
        {
            if (initialized)
            {
                return;
            }

            initialized = true;

            MUI_setup_TextArea txtArea = textMesh.gameObject.GetComponent<MUI_setup_TextArea>();
            if (txtArea)
            {
                textMeshFieldWidth = txtArea.W;

                Transform parent = txtArea.transform.parent;
                while (parent)
                {
                    textMeshFieldWidth *= parent.localScale.x;

                    parent = parent.parent;
                }

            }
            else
            {
                textMeshFieldWidth = 10.0f;
                Debug.LogError("MUI_setup_TextArea required for text size");
            }


            // Now that initialized is true, this renders the text that SetText stored earlier.
            SetText(textVal, textVal.Length);
        }

        /// <summary>
        /// Disabling or destroying the field releases the touch keyboard, the cursor object and the
        /// static owner.
        /// </summary>
        void OnDisable()
        {
            CloseKeyboard();
        }
        void OnDestroy()
        {
            CloseKeyboard();
        }

        /// <summary>
        /// Only resets the click counter; it does not start editing.
        /// </summary>
        void Down()
        {
            updatesSinceClick = 0;
        }

        /// <summary>
        /// Checks only direct children and returns the first match.
        /// </summary>
        protected MUI_Show_ScreenKeyboard GetShowKbdComponent(GameObject go)
        {
            foreach( Transform child in go.transform )
            {
                MUI_Show_ScreenKeyboard showKbd = child.GetComponent<MUI_Show_ScreenKeyboard>();
                if (showKbd != null)
                {
                    return showKbd;
                }
            }

            return null;
        }

        /// <summary>
        /// A controller click skips cursor placement and may open the on-screen keyboard even
        /// without touch keyboard support.
        /// </summary>
        void ControllerClick()
        {
            DoClick(true);
        }

        void Click()
        {
            DoClick( false );
        }
        void DoClick(bool fromController)
        {
            updatesSinceClick = 0;

            // A tap on a field that is already editing moves the cursor instead of restarting
            // input. Only the hit point's x is kept for the coroutine.
            if (selected && !fromController)
            {
                doClickCursorPos = true;
                clickCursorHitPoint = MUI_Input.hitPointMUI.x;
                return;
            }
        
            // Looks among this object's children first, then among the parent's children.
            if (onlySoftwareKeyboard && (TouchScreenKeyboardSupported || fromController))
            {
                MUI_Show_ScreenKeyboard showKbd = GetShowKbdComponent(gameObject);
                if (showKbd == null
                    && gameObject.transform.parent != null)
                {
                    showKbd = GetShowKbdComponent(gameObject.transform.parent.gameObject);
                }

                if (showKbd != null)
                {
                    showKbd.Click();
                    return;
                }
            }

            // otherwise call coroutine for reading from input
            if (selected)
            {
                // Reached when a controller click hits a field that is already editing and no
                // on-screen keyboard was shown; nothing happens.
                return;
            }
            // Editing starts with the cursor at the end of the text.
            StartCoroutine(ReadKbdInputCoroutine(textVal.Length));
        }

        /// <summary>
        /// Shared by all instances; at most one field is recorded as editing.
        /// </summary>
        protected static MUI_InputText currentInputOwner;

        /// <summary>
        /// Does nothing unless selected. It resets the scroll and re-renders with the cursor at the
        /// end, which also fires OnTextChanged. Clearing selected makes the coroutine's loops exit.
        /// </summary>
        protected void CloseKeyboard()
        {
            if (selected)
            {
                if (touchKeyboard != null)
                {
                    touchKeyboard.active = false;
                    touchKeyboard = null;
                }

                selected = false;

                DestroyCursor();

                firstVisibleTextIndex = 0;
                SetText(textVal, textVal.Length);

                if (currentInputOwner == this)
                {
                    currentInputOwner = null;
                }
            }
        }

        /// <summary>
        /// Only the Insert key pastes here, using ClipboardHelper.clipBoard.
        /// </summary>
        protected string GetPastedClipboardText()
        {
            if (Input.GetKeyDown(KeyCode.Insert))
            {
                return ClipboardHelper.clipBoard;
            }

            return "";
        }

        public string GetText()
        {
            return textVal;
        }

        /// <summary>
        /// Redraws from the two halves with the cursor at the split, e.g. after a caller changed
        /// them.
        /// </summary>
        public void UpdateText()
        {
            SetText(textBeforeCursor + textAfterCursor, textBeforeCursor.Length);
        }

        protected void UpdateSizeLimit()
        {
            if (sizeLimit == 0 || textSizeLimit == null)
            {
                return;
            }
            
            // The counter reads as "length/limit", e.g. "12/10" when 12 characters are over a
            // limit of 10.
            textSizeLimit.text = textVal.Length.ToString() + "/" + sizeLimit.ToString();
            textSizeLimit.color = IsSizeLimitExceeded() ? colorSizeLimitExceeded : colorSizeLimitOrg;
        }
        public bool IsSizeLimitExceeded()
        {
            if( sizeLimit == 0 )
            {
                return false;
            }

            return textVal.Length > sizeLimit;
        }

        public void SetText(string t, int cursorPos)
        {
            // The value is stored before the initialized check, so calls made before Initialize
            // are not lost.
            textVal = t;

            if( !initialized )
            {
                return;
            }

            string txt = "";
            if (passwordInput)
            {
                // Password text is masked with one bullet per character, so indexes and lengths
                // match the real text.
                for( int i = 0; i < textVal.Length; i++ )
                {
                    txt += "•";
                }
            }
            else
            {
                txt = textVal;
            }


            // The split is clamped to the text. For example, "hello" with cursorPos 9 gives
            // "hello" before the cursor and "" after it.
            textBeforeCursor = textVal.Substring(0, Mathf.Clamp(cursorPos, 0, textVal.Length));
            textAfterCursor = textVal.Substring(Mathf.Clamp(cursorPos, 0, textVal.Length), textVal.Length - Mathf.Clamp(cursorPos, 0, textVal.Length));

            // Keeps the scroll inside the displayed text, which may have shrunk since the last
            // call.
            if (firstVisibleTextIndex < 0)
            {
                firstVisibleTextIndex = 0;
            }
            else if (firstVisibleTextIndex > txt.Length)
            {
                firstVisibleTextIndex = txt.Length;
            }

            // When the cursor is at or left of the first visible character, the view scrolls back
            // until about half the field width of text shows before the cursor; at position 0 it
            // jumps straight to 0. For example, with width 10, 1-unit characters, first index 8
            // and cursor 8, it steps back 5 characters to index 3.
            if (cursorPos <= firstVisibleTextIndex)
            {
                if (cursorPos > 0 && firstVisibleTextIndex > 0)
                {
                    float extraLen = 0.0f;
                    while (firstVisibleTextIndex > 0 && extraLen < textMeshFieldWidth / 2.0f)
                    {
                        firstVisibleTextIndex--;
                        extraLen += GetCharWidth(txt[firstVisibleTextIndex], false);
                    }
                }
                else
                {
                    firstVisibleTextIndex = cursorPos;
                }
            }

            // The cursor becomes relative to the visible slice. SetCursorPos may then drop leading
            // characters, scrolling right, when the cursor lies past the field width.
            cursorPos -= firstVisibleTextIndex;
            txt = txt.Substring(firstVisibleTextIndex);
            SetCursorPos(ref txt, ref cursorPos);

            float txtWidth = GetTextWidth(txt, false);
            bool updateCursor = false;
            // Trailing characters are cut until the slice fits the field width. The cursor is then
            // placed again, because SetCursorPos clamps it to the shorter text.
            while (txtWidth > textMeshFieldWidth && txt.Length > 0)
            {
                txtWidth -= GetCharWidth(txt[txt.Length - 1], false);
                txt = txt.Remove(txt.Length - 1);
                updateCursor = true;
            }

            if (updateCursor)
            {
                SetCursorPos(ref txt, ref cursorPos);
            }

            // The text is written last, because the width measuring above can overwrite
            // textMesh.text.
            SetTextMesh(txt);

            if (OnTextChanged != null)
            {
                OnTextChanged(textVal);
            }

            UpdateSizeLimit();
        }

        /// <summary>
        /// Without a cursor object this returns at once, so no right-scrolling happens outside
        /// editing. Example: width 10, 1-unit characters, cursor at 12 drops 2 leading characters,
        /// adds 2 to firstVisibleTextIndex and leaves the cursor at 10.
        /// </summary>
        private void SetCursorPos( ref string textField, ref int cursorPos )
        {
            if( textMeshCursor == null )
            {
                return;
            }

            if( cursorPos < 0 )
            {
                cursorPos = 0;
            }
            if( cursorPos > textField.Length )
            {
                cursorPos = textField.Length;
            }


            float pos = 0;
            for( int i = 0; i < cursorPos; i++ )
            {
                pos += GetCharWidth( textField[i], false );
            }

            while( pos > textMeshFieldWidth && textField.Length > 0 )
            {
                pos -= GetCharWidth( textField[0], false );
                textField = textField.Substring( 1 );
                firstVisibleTextIndex++;
                cursorPos--;
            }


            // The cursor x is offset from the mesh's world position according to the anchor. For
            // left anchors it is shifted back by half the glyph; centre and right anchors also
            // subtract half or all of the visible text width.
            Vector3 cursorPositon = textMesh.gameObject.transform.position;

            TextAnchor textMeshAnchor = GetTextAnchor();
            if( textMeshAnchor == TextAnchor.MiddleLeft )
            {
                cursorPositon.x += pos - (cursorSize / 2);
            }
            else
            {
                float txtWidth = GetTextWidth(textField, false);

                if( textMeshAnchor == TextAnchor.MiddleCenter )
                {
                    cursorPositon.x += (-txtWidth / 2) + pos;
                }
                else
                {
                    cursorPositon.x += (-txtWidth) + pos + (cursorSize/2);
                }
            }

            textMeshCursor.transform.position = cursorPositon;
        }

        /// <summary>
        /// Folds the vertical part of the anchor away, leaving only left, centre or right.
        /// </summary>
        TextAnchor GetTextAnchor()
        {
            switch( textMesh.anchor )
            {
            case TextAnchor.LowerLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.UpperLeft:
                return TextAnchor.MiddleLeft;
            case TextAnchor.LowerCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.UpperCenter:
                return TextAnchor.MiddleCenter;
            case TextAnchor.LowerRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.UpperRight:
                return TextAnchor.MiddleRight;
            }

            return TextAnchor.MiddleCenter;
        }

        void SetTextMesh(string txt)
        {
            textMesh.text = txt;

            if (emptyTextTip != null)
            {
                emptyTextTip.gameObject.SetActive(txt.Length == 0);
            }
        }

        /// <summary>
        /// Measures an uncached character by rendering it alone and reading the renderer's bounds
        /// width. A space is measured as "a a" minus two "a": if "a" is 0.5 and "a a" is 1.3, the
        /// space is 0.3. Unless restoreOldText is set, the mesh keeps the measured text afterwards.
        /// </summary>
        protected float GetCharWidth(char c, bool restoreOldText)
        {
            if (dictCharWidth.ContainsKey(c))
            {
                return (float)dictCharWidth[c];
            }

            string newText = "";
            string oldText = "";

            if (restoreOldText)
            {
                oldText = textMesh.text;
            }

            float ret = 0;

            if (c == ' ')
            {
                textMesh.text = "a";
                float sizeOfA = tmr.bounds.size.x;

                textMesh.text = "a a";
                ret = tmr.bounds.size.x - 2*sizeOfA;

            }
            else
            {
                newText = c.ToString();

                textMesh.text = newText;
                ret = tmr.bounds.size.x;
            }

            // Reached only for characters not yet cached, so Add does not meet a duplicate key.
            dictCharWidth.Add(c, ret);

            if (restoreOldText)
            {
                textMesh.text = oldText;
            }

            return ret;
        }

        /// <summary>
        /// Adds up per-character widths, so kerning between characters is not taken into account.
        /// </summary>
        protected float GetTextWidth(string txt, bool restoreOldText)
        {
            float width = 0.0f;

            for (int i = 0; i < txt.Length; i++)
            {
                width += GetCharWidth(txt[i], restoreOldText && i == txt.Length - 1);
            }

            return width;
        }

        /// <summary>
        /// Clones the TextMesh object under the same parent and with the same local scale, so the
        /// "|" renders at the field's size. The clone starts hidden until the first blink in
        /// Update.
        /// </summary>
        protected void CreateCursor()
        {
            if (textMeshCursor != null)
            {
                return;
            }

            GameObject origGO = textMesh.gameObject;
            textMeshCursor = GameObject.Instantiate(origGO, origGO.transform.position, origGO.transform.rotation).GetComponent<TextMesh>();
            textMeshCursor.gameObject.name = "Cursor";
            textMeshCursor.gameObject.transform.parent = origGO.transform.parent;
            textMeshCursor.gameObject.transform.localScale = origGO.transform.localScale;

            textMeshCursor.text = "|";
            cursorSize = textMeshCursor.GetComponent<Renderer>().bounds.size.x;
            textMeshCursor.gameObject.SetActive(false);
        }

        protected void DestroyCursor()
        {
            if (textMeshCursor != null)
            {
                GameObject.Destroy(textMeshCursor.gameObject);
                textMeshCursor = null;
            }
        }

        /// <summary>
        /// Runs for the whole editing session and ends in CloseKeyboard on every path that
        /// completes.
        /// </summary>
        IEnumerator ReadKbdInputCoroutine(int initCursorPos)
        {
            // Any other field that is editing is closed first, so only one cursor is active.
            if (currentInputOwner != null)
            {
                currentInputOwner.CloseKeyboard();
            }
        
            // Kept so a cancelled touch keyboard can restore the text.
            string orgText = textVal;

            selected = true;
            currentInputOwner = this;

            CreateCursor();
        
            if (initCursorPos < 0)
            {
                initCursorPos = 0;
            }
            if (initCursorPos > textVal.Length)
            {
                initCursorPos = textVal.Length;
            }

            firstVisibleTextIndex = 0;
            // Renders with the cursor at the end, then splits the halves at initCursorPos, which
            // DoClick passes as the text length.
            SetText(textVal, textVal.Length);

            textBeforeCursor = orgText.Substring(0, initCursorPos);
            textAfterCursor = orgText.Substring(initCursorPos, orgText.Length - initCursorPos);

            // The touch keyboard opens for standalone fields, or for owned fields that allow it,
            // and only where it is supported.
            if ((screenKeyboardOwner == null || allowInputInScreenKeyboard) && TouchScreenKeyboardSupported)
            {
                string placeholder = "";
                if (touchScreenKbdPlaceholderText.Length > 0
                    && CloudSave_GameInterface.instance != null)
                {
                    placeholder = CloudSave_GameInterface.instance.TranslateText(touchScreenKbdPlaceholderText);
                }

                TouchScreenKeyboard.hideInput = hideTouchScreenKbdInput;

                touchKeyboard = TouchScreenKeyboard.Open(textBeforeCursor,
                emailInput ? TouchScreenKeyboardType.EmailAddress : TouchScreenKeyboardType.Default, false, false, passwordInput, false, placeholder);

                yield return new WaitForSeconds(0.3f); // read 1st sign is not so quick
                if (touchKeyboard != null)
                {
                    // The text is set again after the wait.
                    touchKeyboard.text = textBeforeCursor;
                }
            }

            // With the touch keyboard's own input visible, the loop only waits for it to close and
            // applies the text only when its status is Done.
            if (touchKeyboard != null && !hideTouchScreenKbdInput)
            {
                while (selected && touchKeyboard != null && touchKeyboard.active)
                {
                    yield return null;
                }

                if (touchKeyboard != null && touchKeyboard.status == TouchScreenKeyboard.Status.Done)
                {
                    // Surrogate pairs and characters missing from the font are dropped before
                    // storing.
                    string filteredText = FilterUnsupportedCharacters(touchKeyboard.text);
                    SetText(filteredText, filteredText.Length);

                    if (screenKeyboardOwner != null)
                    {
                        screenKeyboardOwner.OnInputEnter();
                    }
                }
            }
            else
            {
                // Per-frame editing loop, used for hidden touch keyboards and for non-touch input.
                bool endReadKbdInput = false;
                while (selected && !endReadKbdInput && (touchKeyboard == null || touchKeyboard.active))
                {
                    // Snapshots taken so the field re-renders only when this frame changed
                    // something.
                    string origTextBeforeCursor = textBeforeCursor;
                    string origTextAfterCursor = textAfterCursor;

                    if (touchKeyboard != null)
                    {
                        // A hidden touch keyboard's text replaces everything before the cursor,
                        // while textAfterCursor is kept.
                        string text = touchKeyboard.text;
                        if (text != textBeforeCursor) //only call on change
                        {
                            text = FilterUnsupportedCharacters(touchKeyboard.text);
                        }
                        textBeforeCursor = text;
                    }
                    else
                    {
                        string txtInput = "";

                        if (screenKeyboardOwner != null)
                        {
                            txtInput += screenKeyboardInput;
                            screenKeyboardInput = "";
                        }

                        if (screenKeyboardOwner == null || allowInputInScreenKeyboard)
                        {
                            txtInput += GetKbdInputString();
                        }

                        txtInput += GetPastedClipboardText();

                        foreach (char c in txtInput)
                        {
                            // A backquote arriving within 0.2 s of the field being enabled is
                            // ignored.
                            if (c == '`' && Time.time - showTime < 0.2f)
                            {
                                continue;
                            }

                            // Backspace removes the character before the cursor and scrolls back
                            // by one.
                            if (c == "\b"[0])
                            {
                                if (textBeforeCursor.Length != 0)
                                {
                                    textBeforeCursor = textBeforeCursor.Substring(0, textBeforeCursor.Length - 1);
                                    if (firstVisibleTextIndex > 0)
                                    {
                                        firstVisibleTextIndex--;
                                    }
                                }
                            }
                            else
                            if ( screenKeyboardOwner == null &&
                                (c == "\n"[0] || c == "\r"[0]) )
                            {
                                // Enter ends editing of a standalone field, and the rest of this
                                // frame's characters are dropped.
                                endReadKbdInput = true;
                                break;
                            }
                            else
                            {
                                textBeforeCursor += c;
                            }
                        }

                        // The first press moves the cursor at once; a held arrow repeats every
                        // scrollSpeed seconds.
                        if (Input.GetKeyDown(KeyCode.LeftArrow)
                            || (Input.GetKey(KeyCode.LeftArrow) && Time.time - lastScrollKeyTime > scrollSpeed))
                        {
                            lastScrollKeyTime = Time.time;
                            if (textBeforeCursor.Length > 0)
                            {
                                textAfterCursor = textBeforeCursor[textBeforeCursor.Length - 1] + textAfterCursor;
                                textBeforeCursor = textBeforeCursor.Remove(textBeforeCursor.Length - 1);
                            }
                        }
                        else
                        if (Input.GetKeyDown(KeyCode.RightArrow)
                            || (Input.GetKey(KeyCode.RightArrow) && Time.time - lastScrollKeyTime > scrollSpeed))
                        {
                            lastScrollKeyTime = Time.time;
                            if (textAfterCursor.Length > 0)
                            {
                                textBeforeCursor += textAfterCursor.Substring(0, 1);
                                textAfterCursor = textAfterCursor.Substring(1);
                            }
                        }
                        else
                        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Home))
                        {
                            // Up or Home moves the cursor to the start.
                            textAfterCursor = textBeforeCursor + textAfterCursor;
                            textBeforeCursor = "";
                        }
                        else
                        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.End))
                        {
                            // Down or End moves it to the end.
                            textBeforeCursor = textBeforeCursor + textAfterCursor;
                            textAfterCursor = "";
                        }
                        else
                        if (Input.GetKeyDown(KeyCode.Delete))
                        {
                            if (textAfterCursor.Length > 0)
                            {
                                // Delete removes the character after the cursor.
                                textAfterCursor = textAfterCursor.Substring(1);
                            }
                        }
                        else
                        if (Input.GetKeyDown(KeyCode.Return))
                        {
                            // For owned fields, Return is reported to the owner; standalone fields
                            // end on the newline in the input string.
                            if (screenKeyboardOwner != null)
                            {
                                screenKeyboardOwner.OnInputEnter();
                            }
                        }
                        else
                        if (Input.GetKeyDown(KeyCode.Tab))
                        {
                            // Tab moves focus to the next active field, wrapping to the first one.
                            // This field ends editing once the wait is over.
                            MUI_InputText nextTxt = FindNextInputText();
                            if (nextTxt != null)
                            {
                                yield return new WaitForSeconds(0.1f); // wait for space char
                                endReadKbdInput = true;
                                nextTxt.SetKeyboardInputActive(true);
                            }

                            nextTxt = null;
                        }
                    }

                    if( doClickCursorPos )
                    {
                        doClickCursorPos = false;

                        float hitPoint;
                        string orgTextField = textMesh.text;

                        TextAnchor textMeshAnchor = GetTextAnchor();

                        if (textMeshAnchor == TextAnchor.MiddleLeft)
                        {
                            // The hit point is converted to an offset from the left edge of the
                            // visible text, according to the anchor.
                            hitPoint = clickCursorHitPoint - textMesh.gameObject.transform.position.x;
                        }
                        else if (textMeshAnchor == TextAnchor.MiddleCenter)
                        {
                            hitPoint = clickCursorHitPoint - (textMesh.gameObject.transform.position.x - GetTextWidth(textMesh.text, false) / 2 );
                        }
                        else
                        {
                            hitPoint = clickCursorHitPoint - (textMesh.gameObject.transform.position.x - GetTextWidth(textMesh.text, false));
                        }



                        float scanPos = 0;

                        int charNo;
                        for (charNo = 0; charNo < textMesh.text.Length; charNo++)
                        {
                            if (scanPos >= hitPoint)
                            {
                                break;
                            }

                            float charWidth = GetCharWidth(textMesh.text[charNo], false);

                            // Stops at the character whose midpoint lies past the hit point. For
                            // example, with 1-unit characters and a hit at 2.4, charNo becomes 2,
                            // placing the cursor after the second visible character.
                            if (scanPos + charWidth / 2 >= hitPoint)
                            {
                                break;
                            }

                            scanPos += charWidth;
                        }

                        // Restores the displayed slice, since measuring may have overwritten
                        // textMesh.text.
                        SetTextMesh(orgTextField);


                        // Turns the visible index into an index into the whole text.
                        int cursorPos = firstVisibleTextIndex + charNo;

                        if (cursorPos > textBeforeCursor.Length)
                        {
                            // cursor want increase:

                            int skipChars = Mathf.Min(cursorPos - textBeforeCursor.Length, textAfterCursor.Length);
                            textBeforeCursor += textAfterCursor.Substring(0, skipChars);
                            textAfterCursor = textAfterCursor.Substring(skipChars);

                            if (touchKeyboard != null)
                            {
                                // The hidden touch keyboard is kept in step with textBeforeCursor,
                                // because the next frame copies its text back.
                                touchKeyboard.text = textBeforeCursor;
                            }
                        }
                        else if (cursorPos < textBeforeCursor.Length)
                        {
                            // cursor want decrease:

                            textAfterCursor = textBeforeCursor.Substring(cursorPos) + textAfterCursor;
                            textBeforeCursor = textBeforeCursor.Remove(cursorPos);

                            if (touchKeyboard != null)
                            {
                                touchKeyboard.text = textBeforeCursor;
                            }
                        }
                    }

                    if (textBeforeCursor != origTextBeforeCursor
                        || textAfterCursor != origTextAfterCursor)
                    {
                        // Re-renders only when the text or the cursor moved this frame.
                        SetText(textBeforeCursor + textAfterCursor, textBeforeCursor.Length);
                    }

                    yield return null; // don't delete this line, unity expects a value from coroutine


                }

                if (touchKeyboard != null && touchKeyboard.status == TouchScreenKeyboard.Status.Canceled)
                {
                    // A cancelled hidden touch keyboard restores the text from before editing.
                    SetText(orgText, orgText.Length);
                }
            }

            // Runs after either path; it is already a no-op if a click or SetKeyboardInactive
            // closed the field first.
            CloseKeyboard();
        }

        protected string GetKbdInputString()
        {
            string txtInputKbd = Input.inputString;
            if (Platform.macOsStandalone)
            {
                // On macOS standalone, a frame's input made of two identical characters is reduced
                // to one.
                if (txtInputKbd.Length == 2 && txtInputKbd[0] == txtInputKbd[1])
                {
                    txtInputKbd = txtInputKbd.Substring(0, 1); // bug in OSX, double input sign, unity 4.02 standalone win
                }
            }

            return txtInputKbd;
        }

        protected string FilterUnsupportedCharacters(string inputText)
        {
            string ret = "";

            for (int i = 0; i < inputText.Length; i++)
            {
                char c = inputText[i];
                // A high surrogate and the character after it are both skipped. A high surrogate
                // in the last position falls through to the font check.
                if (c >= 0xD800 && c <= 0xDBFF && i < inputText.Length - 1) // 2 characters, 2nd must be in range 0xDC00 to 0xDFFF
                {
                    i++;
                    continue;
                }

                // Only characters the TextMesh font can draw are kept.
                if (textMesh != null && textMesh.font.HasCharacter(inputText[i]))
                {
                    ret += inputText[i];
                }
            }

            return ret;
        }


        /// <summary>
        /// Searches the grandparent's subtree in GetComponentsInChildren order. It returns the
        /// first active field after this one, or else the first active field before it. It returns
        /// null when there is no grandparent or no other active field.
        /// </summary>
        protected MUI_InputText FindNextInputText()
        {
            if (!gameObject.transform.parent || !gameObject.transform.parent.parent)
            {
                return null;
            }

            Component[] inputTexts = gameObject.transform.parent.parent.gameObject.GetComponentsInChildren(typeof(MUI_InputText));

            MUI_InputText firstInput = null;
            bool afterThis = false;
            MUI_InputText retNext = null;
            foreach (MUI_InputText txt in inputTexts)
            {
                if ( !txt.gameObject.activeInHierarchy )
                {
                    continue;
                }

                if (txt == this)
                {
                    afterThis = true;
                    continue;
                }
                else
                {
                    if (afterThis)
                    {
                        retNext = txt;
                        break;
                    }
                    else
                    {
                        if (firstInput == null)
                        {
                            firstInput = txt;
                        }
                    }
                }
            }

            if (retNext == null && firstInput != null)
            {
                retNext = firstInput;
            }

            return retNext;
        }
}
