/*
 * Wraps a TextMesh to wantedWidth multiplied by the product of its parents' x scales, using
 * TextSize.FitToWidth. The renderer is hidden until the first wrap. Wrapping happens on enable and
 * once more in the first Update. After wrapping, it notifies any TextArea, parent ClippedScroll
 * and adjuster.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class MUI_setup_LineBreak : MonoBehaviour {
	
	public float wantedWidth = 5;

	public bool removeLineBreaks = false;
	public bool removeSingleLineBreaks = true;		// remove all line breaks which serve as one space
	public int  leaveFirstNbreaks = 1;				// normally one double newline would be replaced by 1 regular newline, so 2 would not change anything
	public bool justifyLines = false;

	public bool updateOnEnable = true;

	public static bool	dontRemoveLineBreaks;

	private TextSize ts;

	/// <summary>
	/// The renderer stays off so unwrapped text is never drawn; BreakNow turns it on.
	/// </summary>
	void Awake() {
		ts = new TextSize(gameObject.GetComponent<TextMesh>());
		GetComponent<Renderer>().enabled = false;
		r = GetComponent<Renderer>();
		r.enabled = false;
	}

	private float	lastScale = 1;

	protected Renderer r;


	/// <summary>
	/// This stays true until the first BreakNow, so Update wraps at most once unless wrapping is
	/// still pending.
	/// </summary>
	bool breakLine = true;
	void Update()
	{
		if (breakLine == true) {
			BreakNowText(notifyChangedAfterUpdate);
			notifyChangedAfterUpdate = false;
		}
	}

	void OnEnable() {
		if (updateOnEnable)
			BreakNow();
	}


	/// <summary>
	/// Starts true so the first Update wrap notifies listeners; TextChanged sets it again when it
	/// defers.
	/// </summary>
	bool	notifyChangedAfterUpdate = true;

	/// <summary>
	/// While the first Update wrap is pending and a TextArea is attached, the wrap and notification
	/// are left to Update.
	/// </summary>
	public void TextChanged() {
		if (breakLine == true && gameObject.GetComponent<MUI_setup_TextArea>() != null) {
			notifyChangedAfterUpdate = true;
			return;
		}
		
		BreakNowText(true);
	}

	public void BreakNowText(bool notifyChanged = true)
	{
		BreakNow();

		if (notifyChanged == true) {
			MUI_setup_TextArea t = gameObject.GetComponent<MUI_setup_TextArea>();
			if (t != null && t.enabled)
				t.TextChangedAfterLineBreak();
	
			MUI_ClippedScroll s = gameObject.GetComponentInParent<MUI_ClippedScroll>();
			if (s != null)
				s.ContentsChanged();

			MUI_setup_LineBreak_Adjuster a = gameObject.GetComponent<MUI_setup_LineBreak_Adjuster>();
			if (a != null)
				a.ContentsChanged();
		}
	}

	private void BreakNow()
	{
		if (ts == null)
			return;
			
		if (r == null)
			r = GetComponent<Renderer>();
			
		r.enabled = true;
		breakLine = false;

		float scaleX = 1;
		for(Transform parent = transform.parent; parent; parent = parent.parent)
			scaleX *= parent.localScale.x;

		// The last FitToWidth argument is true only when the parent scale differs from the
		// previous call; lastScale starts at 1, so unscaled parents pass false the first time.
		if (scaleX == lastScale) {
			ts.FitToWidth(wantedWidth * scaleX, removeLineBreaks, removeSingleLineBreaks, leaveFirstNbreaks, justifyLines, false);
			return;
		}

		lastScale = scaleX;
		ts.FitToWidth(wantedWidth * scaleX, removeLineBreaks, removeSingleLineBreaks, leaveFirstNbreaks, justifyLines, true);
	}
	
	void OnDrawGizmosSelected() {
		float scaleX = GetParentsScaleX();

		Vector3 add = new Vector3(0,0,0);
		TextMesh t = GetComponent<TextMesh>();
		// The gizmo box is shifted so it begins at a left anchor or ends at a right anchor.
		if (t.anchor == TextAnchor.UpperLeft || t.anchor == TextAnchor.MiddleLeft || t.anchor == TextAnchor.LowerLeft)
			add.x = wantedWidth * scaleX / 2;
		if (t.anchor == TextAnchor.UpperRight || t.anchor == TextAnchor.MiddleRight || t.anchor == TextAnchor.LowerRight)
			add.x = -wantedWidth * scaleX / 2;
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(transform.position + add, new Vector3(wantedWidth * scaleX, 10, 0.1f));
	}

	public float GetParentsScaleX()
	{
		float scaleX = 1;
		for(Transform parent = transform.parent; parent; parent = parent.parent)
			scaleX *= parent.localScale.x;
		return scaleX;
	}


	/// <summary>
	/// Searches recursively from after each hit: ("a\nb\nc", '\n', 2) finds 1, then 3, and returns
	/// 3. It returns -1 when there are fewer hits, and the first hit when nth is 1 or less.
	/// </summary>
	public static int IndexOfNth(string str, char c, int nth, int startPosition = 0) {
		int pos = str.IndexOf(c, startPosition);
		if (pos >= 0 && nth > 1)
			return IndexOfNth(str, c, nth-1, pos+1);
		return pos;
	}

	/// <summary>
	/// Rewraps only the text after the line-th newline at the given width, keeps the text before
	/// it, then restores wantedWidth; no TextArea is notified.
	/// </summary>
	public void BreakLinesFromLine(int line, float width)
	{
		if (ts == null)
			return;
			
		TextMesh tm = GetComponent<TextMesh>();
		float oldWidth = wantedWidth;
		string text = tm.text;
		int pos = IndexOfNth(text, '\n', line);
		if (pos < 0)
			return;
		tm.text = tm.text.Substring(pos+1);
		wantedWidth = width;
		BreakNow();
		tm.text = text.Substring(0, pos+1) + tm.text;
		wantedWidth = oldWidth;

		MUI_ClippedScroll s = gameObject.GetComponentInParent<MUI_ClippedScroll>();
		if (s != null)
			s.ContentsChanged();

		MUI_setup_LineBreak_Adjuster a = gameObject.GetComponent<MUI_setup_LineBreak_Adjuster>();
		if (a != null)
			a.ContentsChanged();
	}
}
