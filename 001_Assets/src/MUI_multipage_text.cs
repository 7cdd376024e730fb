/*
 * Pages a TextMesh in chunks of maxLines lines. The text is optionally translated, line-broken
 * with BreakNow, and split on newlines; ShowLines then writes one page and toggles the Next, Prev
 * and Close buttons. lineToShow points past the page on screen, so Next continues and Prev steps
 * back two pages before showing. PrepareText or activateOnStart start paging, and resetOnOpen
 * rewinds to page one on re-enable.
 */
using UnityEngine;

public class MUI_multipage_text : MonoBehaviour {

	public bool			activateOnStart;
	public bool			resetOnOpen;
	public bool			closeOnEnd;
	public bool			translate;

	public int			maxLines=12;
	public GameObject	buttonClose;
	public GameObject	buttonNext;
	public GameObject	buttonPrev;
	public TextMesh		text;

	private string[]	lines;
	private int			lineToShow;

	public void Awake() {
		if (text == null) {
			text = GetComponent<TextMesh>();
		}
	}

	public void Start() {
		if (activateOnStart) {
			SetTextInternal(text.text);
		}
	}

	public void OnEnable() {
		if (resetOnOpen) {
			lineToShow = 0;
			if (lines != null) {
				ShowLines();
			}
		}
	}

	public void PrepareText(string t) {
		if (text == null) {
			text = gameObject.GetComponent<TextMesh>();
		}
		SetTextInternal(t);
	}

	public void CloseNow() {
		gameObject.SetActive(false);
	}

	private void SetTextInternal(string t) {
		if (buttonClose != null) {
			buttonClose.SetActive(false);
		}
		buttonNext.SetActive(false);
		if (buttonPrev != null) {
			buttonPrev.SetActive(false);
		}
		if (translate) {
			t = Trl.Get(t);
		}
		text.text = t;
		var savedRotation = text.transform.rotation;
		text.transform.rotation = Quaternion.identity;
		text.gameObject.SendMessage("BreakNow");
		text.transform.rotation = savedRotation;
		// Reads the text back so the split uses the line breaks BreakNow inserted.
		t = text.text;

		lines = t.Split('\n');
		lineToShow = 0;
		ShowLines();
	}

	private bool IsEmpty(string line) {
		for(int i=0;i<line.Length;i++) {
			if (line[i] != ' ' && line[i] != '\r' && line[i] != '\n') {
				return false;
			}
		}
		return true;
	}

	private void ShowLines() {
		string toShow = "";
		int end = Mathf.Min(lines.Length, lineToShow+maxLines);
		for(int i=lineToShow;i<end;i++) {
			// A blank line at the top or bottom of a page is dropped.
			if ((i == lineToShow || i == (end-1)) && IsEmpty(lines[i])) {
				continue;
			}
			if (i != lineToShow) {
				toShow += "\n";
			}
			toShow += lines[i];
		}
		// Example with maxLines 12 and 30 lines: pages cover 0-11, 12-23 and 24-29. After the last
		// page lineToShow is 36, which is at least 30, so Close shows instead of Next.
		lineToShow += maxLines;
		text.text = toShow;
		buttonNext.SetActive(false);
		if (lineToShow < lines.Length) {
			buttonNext.SetActive(true);
		} else if (buttonClose != null) {
			buttonClose.SetActive(true);
		}
		if (buttonPrev != null) {
			// After the first page lineToShow equals maxLines, so Prev appears only from the
			// second page on.
			buttonPrev.SetActive(lineToShow > maxLines);
		}
	}

	public void Next() {
		if (lineToShow < lines.Length) {
			ShowLines();
		} else if (closeOnEnd) {
			CloseNow();
		}
	}

	public void Prev() {
		lineToShow = Mathf.Max(lineToShow -2*maxLines, 0);
		ShowLines();
	}
}
