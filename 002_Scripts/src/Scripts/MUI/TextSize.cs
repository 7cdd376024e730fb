using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Word-wraps a TextMesh to a width (in world units), measuring characters with the font's character sizes.
public class TextSize {
	TextMesh textMesh;
	Dictionary<char, float> widths = new Dictionary<char, float>();
	string sourceText = "";		// the text before wrapping
	string wrappedText = null;	// the text this object wrote last

	public TextSize(TextMesh tm) {
		textMesh = tm;
	}

	public void FitToWidth(float wantedWidth, bool removeLineBreaks, bool removeSingleLineBreaks, int leaveFirstNbreaks, bool justify, bool scaleChanged) {
		if (textMesh == null)
			return;
		if (scaleChanged)
			widths.Clear();
		if (textMesh.text != wrappedText)
			sourceText = textMesh.text;

		string text = sourceText.Replace("\r\n", "\n").Replace('\r', '\n');
		if (!MUI_setup_LineBreak.dontRemoveLineBreaks) {
			if (removeLineBreaks)
				text = text.Replace('\n', ' ');
			else if (removeSingleLineBreaks)
				text = JoinSingleLineBreaks(text, leaveFirstNbreaks);
		}

		List<string> output = new List<string>();
		List<string> lines = new List<string>();
		foreach (string paragraph in text.Split('\n')) {
			lines.Clear();
			Wrap(paragraph, wantedWidth, lines);
			for (int i = 0; i < lines.Count; i++)
				output.Add(justify && i < lines.Count - 1 ? Justify(lines[i], wantedWidth) : lines[i]);
		}

		wrappedText = string.Join("\n", output);
		textMesh.text = wrappedText;
	}

	// a single line break becomes a space; of a run of breaks the first leaveN stay
	static string JoinSingleLineBreaks(string text, int leaveN) {
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length) {
			if (text[i] != '\n') {
				sb.Append(text[i++]);
				continue;
			}
			int n = 0;
			while (i < text.Length && text[i] == '\n') {
				n++;
				i++;
			}
			int keep = n == 1 ? 0 : Mathf.Min(n, leaveN);
			if (keep > 0)
				sb.Append('\n', keep);
			else
				sb.Append(' ');
		}
		return sb.ToString();
	}

	// greedy wrap: break at the last space that fits; a longer word (or any character with MUI_data.lineBreakCH) breaks where it overflows
	void Wrap(string line, float width, List<string> lines) {
		int start = 0, lastSpace = -1;
		float w = 0;
		for (int i = 0; i < line.Length; i++) {
			int tagEnd = TagEnd(line, i);
			if (tagEnd >= 0) {
				i = tagEnd;
				continue;
			}
			char c = line[i];
			if (c == ' ')
				lastSpace = i;
			w += CharWidth(c);
			if (w <= width || i == start || c == ' ')
				continue;
			if (!MUI_data.lineBreakCH && lastSpace > start) {
				lines.Add(line.Substring(start, lastSpace - start));
				start = lastSpace + 1;
			}
			else {
				lines.Add(line.Substring(start, i - start));
				start = i;
			}
			lastSpace = -1;
			w = TextWidth(line.Substring(start, i + 1 - start));
		}
		lines.Add(line.Substring(start).TrimEnd(' '));
	}

	// widens a wrapped line to the width with extra spaces between its words
	string Justify(string line, float width) {
		line = line.TrimEnd(' ');
		string[] words = line.Split(' ');
		if (words.Length < 2 || CharWidth(' ') <= 0)
			return line;
		int extra = (int)((width - TextWidth(line)) / CharWidth(' '));
		StringBuilder sb = new StringBuilder(words[0]);
		for (int i = 1; i < words.Length; i++) {
			int add = extra / (words.Length - 1) + (i <= extra % (words.Length - 1) ? 1 : 0);
			sb.Append(' ', 1 + Mathf.Max(0, add));
			sb.Append(words[i]);
		}
		return sb.ToString();
	}

	// index of the '>' closing a rich-text tag that starts at i, or -1
	int TagEnd(string s, int i) {
		if (!textMesh.richText || s[i] != '<')
			return -1;
		return s.IndexOf('>', i);
	}

	float TextWidth(string s) {
		float w = 0;
		for (int i = 0; i < s.Length; i++) {
			int tagEnd = TagEnd(s, i);
			if (tagEnd >= 0)
				i = tagEnd;
			else
				w += CharWidth(s[i]);
		}
		return w;
	}

	float CharWidth(char c) {
		float w;
		if (widths.TryGetValue(c, out w))
			return w;

		Font font = textMesh.font;
		if (font != null) {
			int size = textMesh.fontSize > 0 ? textMesh.fontSize : font.fontSize;
			font.RequestCharactersInTexture(c.ToString(), size, textMesh.fontStyle);
			CharacterInfo ci;
			// TextMesh: 10 font pixels make one unit at characterSize 1
			w = font.GetCharacterInfo(c, out ci, size, textMesh.fontStyle) ? ci.advance * textMesh.characterSize * 0.1f * ScaleX() : 0f;
		}
		else {
			w = MeasureWithRenderer(c);
		}
		widths.Add(c, w);
		return w;
	}

	// without a font asset the width is read from the text's rendered bounds
	float MeasureWithRenderer(char c) {
		Renderer r = textMesh.GetComponent<Renderer>();
		if (r == null)
			return 0f;
		string old = textMesh.text;
		float w;
		if (c == ' ') {
			textMesh.text = "a";
			float a = r.bounds.size.x;
			textMesh.text = "a a";
			w = r.bounds.size.x - 2f * a;
		}
		else {
			textMesh.text = c.ToString();
			w = r.bounds.size.x;
		}
		textMesh.text = old;
		return w;
	}

	float ScaleX() {
		float s = 1f;
		for (Transform t = textMesh.transform; t != null; t = t.parent)
			s *= t.localScale.x;
		return s;
	}
}
