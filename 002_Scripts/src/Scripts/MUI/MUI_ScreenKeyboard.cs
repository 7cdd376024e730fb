/*
 * Drives an on-screen keyboard whose buttons are child objects named after the characters in
 * baseKeys, plus SHIFT and SYMBOLS. Show copies the target input's text and password flag into the
 * keyboard's own inputText and hides another screen. OnKeyPressed then either switches layout or
 * pushes one character into inputText. The layout is held in shiftMode and symMode (0 for letters,
 * 1 and 2 for the symbol pages), and FillTextKeys relabels each found key from the matching array
 * by index. ENTER writes the trimmed text back to the target, while CancelKeyboard only
 * deactivates; in both cases OnDisable restores the hidden windows.
 */
using UnityEngine;

public class MUI_ScreenKeyboard : MonoBehaviour {
	// References
	public TextMesh		inputLabel;
	public MUI_InputText inputText;
	public GameObject[] hideShowWindows;

	// Variables
	protected MUI_InputText fillInput;
	protected GameObject hideScreen;

	// Keys
	protected static char[] baseKeys = new char[]
	  {'q', 'w', 'e', 'r', 't', 'y', 'u', 'i', 'o', 'p',
	   'a', 's', 'd', 'f', 'g', 'h', 'j', 'k', 'l', 'z',
	   'x', 'c', 'v', 'b', 'n', 'm', '@', ' ', '.'};
	/// <summary>
	/// All four layout arrays are read in parallel through the index of a baseKeys button, so they
	/// must keep the same length and order.
	/// </summary>
	protected static char[] shiftKeys = new char[]
	  {'Q', 'W', 'E', 'R', 'T', 'Y', 'U', 'I', 'O', 'P',
	   'A', 'S', 'D', 'F', 'G', 'H', 'J', 'K', 'L', 'Z',
	   'X', 'C', 'V', 'B', 'N', 'M', '@', ' ', '.'};
	protected static char[] sym1Keys = new char[]
	  {'1', '2', '3', '4', '5', '6', '7', '8', '9', '0',
	   '_', '&', '%', '=', '+', '-', '*', '(', ')', '!',
	   '?', '\'', '"', ':', ';', ',', '@', ' ', '.'};
	/// <summary>
	/// Slots padded with ' ' act as dead keys, because OnKeyPressed ignores a space unless the base
	/// key at that index is the space bar itself.
	/// </summary>
	protected static char[] sym2Keys = new char[]
	  {'#', '/', '\\', '[', ']', '{', '}', '<', '>', '|',
	   '$', '~', '^', '`', ' ', ' ', ' ', ' ', ' ', ' ',
	   ' ', ' ', ' ', ' ', ' ', ' ', '@', ' ', '.'};
	protected bool errorMissingButtons = true;

	// Helper references
	protected bool shiftMode = false;
	protected int symMode = 0;
	protected TextMesh[] textKeys;
	protected TextMesh textSHIFT;
	protected GameObject iconSHIFT;
	protected TextMesh textSYMBOLS;
	
	// Fields
	protected bool initialized = false;
	
	public virtual void Awake()
	{
	}
	public virtual void Destroy()
	{
	}
	
	// Initialize object
	protected void Initialize()
	{
		// This guard makes the button lookups run once, whether OnEnable or Start comes first.
		if (initialized)
			return;
		initialized = true;
		InitTextKeys();
		FillTextKeys();
		if (inputText != null)
			inputText.SetIsInputOfScreenKeyboard(this);
		else
			Debug.LogError(string.Format("inputText missing"));
	}

	// Use this for initialization
	public virtual void Start()
	{
		Initialize();
	}
	
	// Called from outside to start input
	public void Show(MUI_InputText _fillInput, string label, GameObject _hideScreen)
	{
		gameObject.SetActive(true);
		fillInput = _fillInput;
		hideScreen = _hideScreen;
		if (_fillInput != null) {
			inputText.passwordInput = _fillInput.passwordInput;
			inputText.text = _fillInput.text;
		}
		else {
			inputText.passwordInput = false;
			inputText.text = "";
		}
		if (inputLabel != null)
			inputLabel.text = label;
		inputText.SetKeyboardInputActive(true);
		if (hideScreen != null)
			hideScreen.SetActive(false);
	}

	// Cancel screen keyboard
	public void CancelKeyboard()
	{
		// Nothing is written back to fillInput here; OnDisable still re-shows hideScreen and
		// hideShowWindows.
		if (gameObject.activeSelf)
			gameObject.SetActive(false);
	}

	// End screen keyboard
	public virtual void CloseKeyboard()
	{
		if (hideScreen != null)
			hideScreen.SetActive(true);
		
		// For example, "\r\nabc\n" is stored as "abc".
		if (fillInput != null)
			fillInput.text = TrimEndLineCharacters(inputText.text);
		
		if (gameObject.activeSelf)
			gameObject.SetActive(false);
	}
	
	public virtual void OnEnable() {
		// Initialize if needed
		Initialize();
		foreach(GameObject go in hideShowWindows)
			go.SetActive(false);
		// Every activation starts on the lowercase letter layout.
		shiftMode = false;
		symMode = 0;
		if (textKeys != null && textKeys.Length > 0)
			FillTextKeys();
	}
	public virtual void OnDisable() {
		inputText.SetKeyboardInputActive(false);
		if (hideScreen != null)
			hideScreen.SetActive(true);
		foreach(GameObject go in hideShowWindows)
			go.SetActive(true);
	}
	public virtual void OnInputEnter() {
		OnKeyPressed("ENTER");
	}

	public void OnKeyPressed(string skey) {
		// On letters, SHIFT toggles case; on a symbol layout it flips between pages 1 and 2.
		if (skey == "SHIFT") {
			if (symMode == 0)
				shiftMode = !shiftMode;
			else if (symMode == 1)
				symMode = 2;
			else
				symMode = 1;
			FillTextKeys();
			return;
		}
		if (skey == "SYMBOLS") {
			// SYMBOLS leaves shiftMode untouched, so returning to letters keeps the earlier case.
			if (symMode == 0)
				symMode = 1;
			else
				symMode = 0;
			FillTextKeys();
			return;
		}
		if (skey == "BACKSPACE") {
			inputText.AddScreenKeyboardInput('\x08');
			return;
		}
		if (skey == "ENTER") {
			CloseKeyboard();
			return;
		}
		// For example, "a" gives index 10, which types '_' when symMode is 1.
		int i = FindKeyIndex(skey);
		if (i < 0) {
			Debug.LogError("Unknown key");
			return;
		}
		char key = GetCurrentKey(i);
		// For example, "g" is index 14, and sym2Keys[14] is ' ', so that press does nothing; the
		// space bar at index 27 still types.
		if (key == ' ' && baseKeys[i] != ' ')
			return;
		inputText.AddScreenKeyboardInput(key);
	}
 

	// Find first object with specified name by going through all objects recursively
	protected GameObject FindObject(Transform parent, string name)
	{
		// Depth-first in pre-order: each child is checked, then its whole subtree, before moving
		// to the next sibling.
		foreach(Transform trans in parent) {
			if (trans.name == name)
				return trans.gameObject;	// no need to search within
			GameObject go = FindObject(trans, name);
			if (go != null)
				return go;
		}
		return null;
	}

	// Find index of key given by string, where only the first char counts
	protected int FindKeyIndex(string skey)
	{
		// Only the first character is compared, and only against lowercase baseKeys, so "Q"
		// returns -1.
		if (skey.Length < 1)
			return -1;
		char key = skey[0];
		for(int i=0;i<baseKeys.Length;i++) {
			if (baseKeys[i] == key)
				return i;
		}
		return -1;
	}
	
	// Find link to every TextMesh with keys
	protected void InitTextKeys()
	{
		// A missing button leaves a null slot, which FillTextKeys skips.
		textKeys = new TextMesh[baseKeys.Length];
		for(int i=0;i<baseKeys.Length;i++) {
			GameObject g = FindObject(transform, System.Char.ToString(baseKeys[i]));
			if (!g) {
				if (errorMissingButtons == true)
					Debug.LogError("Can't find key button for key "+System.Char.ToString(baseKeys[i]));
				continue;
			}
			TextMesh[] tm = g.GetComponentsInChildren<TextMesh>(true);
			if (tm.Length > 0)
				textKeys[i] = tm[0];
		}
		GameObject k = FindObject(transform, "SHIFT");
		if (k) {
			// Only direct children are scanned; the last child with a TextMesh becomes textSHIFT
			// and the last child without one becomes iconSHIFT.
			foreach(Transform trans in k.transform) {
				if (trans.gameObject.GetComponent<TextMesh>())
					textSHIFT = trans.gameObject.GetComponent<TextMesh>();
				else
					iconSHIFT = trans.gameObject;
			}
		}
		else if (errorMissingButtons == true)
			Debug.LogError("Can't find key button for key SHIFT");

		k = FindObject(transform, "SYMBOLS");
		if (k) {
			TextMesh[] tm = k.GetComponentsInChildren<TextMesh>(true);
			if (tm.Length > 0)
				textSYMBOLS = tm[0];
		}
		else if (errorMissingButtons == true)
			Debug.LogError("Can't find key button for key SYMBOLS");
	}

	// Retreive current key considering shiftMode and symMode
	protected char GetCurrentKey(int i)
	{
		// symMode is checked before shiftMode, so case has no effect on the symbol pages.
		if (symMode == 2)
			return sym2Keys[i];
		if (symMode == 1)
			return sym1Keys[i];
		if (shiftMode == true)
			return shiftKeys[i];
		return baseKeys[i];
	}
	
	// Fill text in all baseKeys with char from baseKeys, depending whether shift is active
	protected void FillTextKeys()
	{
		for(int i=0;i<baseKeys.Length;i++) {
			if (textKeys[i])
				textKeys[i].text = System.Char.ToString(GetCurrentKey(i));
		}
		// SYMBOLS reads "aB" on the symbol pages and "#12" on letters; SHIFT shows its icon on
		// letters, "#/" on page 1 and "12" on page 2.
		if (textSYMBOLS != null) {
			if (symMode != 0)
				textSYMBOLS.text = "aB";
			else
				textSYMBOLS.text = "#12";
		}
		if (iconSHIFT != null) {
			if (symMode != 0)
				iconSHIFT.SetActive(false);
			else
				iconSHIFT.SetActive(true);
		}
		if (textSHIFT != null) {
			if (symMode == 1) {
				textSHIFT.gameObject.SetActive(true);
				textSHIFT.text = "#/";
			}
			else if (symMode == 2) {
				textSHIFT.gameObject.SetActive(true);
				textSHIFT.text = "12";
			}
			else {
				textSHIFT.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Strips every leading and trailing '\r' or '\n' but keeps inner line breaks: "\nab\ncd\r\n"
	/// becomes "ab\ncd".
	/// </summary>
	protected string TrimEndLineCharacters(string text)
	{
		// remove leading line character, in windows it might be \r\n
		while (text.Length > 0 && (text[0] == '\n' || text[0] == '\r'))
			text = text.Substring(1);

		// trim line ending character
		while (text.Length > 0 && (text[text.Length-1] == '\n' || text[text.Length-1] == '\r'))
			text = text.Substring(0, text.Length-1);

		return text;
	}
}
