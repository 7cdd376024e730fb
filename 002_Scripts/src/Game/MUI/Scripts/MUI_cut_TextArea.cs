/*
 * Truncates each line of a TextMesh to fit within W times the product of its parents' x-scales,
 * and appends cutSuffix to every shortened line. Widths are measured by setting the mesh text to a
 * single character and reading the renderer's bounds, and each result is cached per character.
 * Because measuring overwrites the text, Calculate rebuilds the whole text and assigns it at the
 * end. It runs on Start and whenever TextChanged is called.
 */
using System.Collections;
using UnityEngine;

public class MUI_cut_TextArea : MonoBehaviour
{
	public float W = 0.9f;

	public string cutSuffix = "...";

	protected TextMesh textMesh;

	/// <summary>
	/// Width cache keyed by character; it is never cleared, so each width keeps its first measured
	/// value.
	/// </summary>
	protected Hashtable dictCharWidth = new Hashtable();

	private void Awake()
	{
		textMesh = GetComponent<TextMesh>();
	}

	private void Start()
	{
		Calculate();
	}

	private void Update()
	{
	}

	public void TextChanged()
	{
		Calculate();
	}

	public void Calculate()
	{
		if (!textMesh)
		{
			return;
		}
		string[] lines;
		// With any CR, CRLF pairs become CR and the text is split on CR; otherwise it is split on
		// LF. The result is always joined with LF.
		if (textMesh.text.IndexOf('\r') >= 0)
		{
			lines = textMesh.text.Replace("\r\n", "\r").Split('\r');
		}
		else
		{
			lines = textMesh.text.Split('\n');
		}
		string result = "";
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			float cutSuffixWidth = GetTextWidth(cutSuffix, restoreOldText: false);
			float suffixWidth = 0f;
			float maxWidth = W * Scale().x;
			bool cut = false;
			for (float width = GetTextWidth(line, restoreOldText: false); width + suffixWidth > maxWidth && line.Length > 0; width -= GetCharWidth(line[line.Length - 1], restoreOldText: false), line = line.Remove(line.Length - 1), suffixWidth = cutSuffixWidth, cut = true)
			{
				// Trailing rich-text tags are removed whole, with no width subtracted, because
				// GetTextWidth gives tags no width.
				while (textMesh.richText && line.Length > 0 && line[line.Length - 1] == '>')
				{
					int tagStart = line.Length - 1;
					while (tagStart > 0)
					{
						if (line[tagStart] != '<')
						{
							tagStart--;
							continue;
						}
						break;
					}
					// A '>' with no '<' before it stops tag stripping, and the loop removes it as
					// a plain character.
					if (line[tagStart] != '<')
					{
						break;
					}
					line = line.Substring(0, tagStart);
				}
				if (line.Length == 0)
				{
					cut = true;
					break;
				}
			}
			if (i > 0)
			{
				result += "\n";
			}
			if (cut)
			{
				result = result + line + cutSuffix;
			}
			else
			{
				result += line;
			}
		}
		textMesh.text = result;
	}

	private Vector2 Scale()
	{
		Vector2 result = new Vector2(1f, 1f);
		// Multiplies only the parents' local scales; this transform's own scale is left out.
		for (Transform transform = base.transform.parent; (bool)transform; transform = transform.parent)
		{
			result.x *= transform.localScale.x;
			result.y *= transform.localScale.y;
		}
		return result;
	}

	/// <summary>
	/// Draws the W by 1 fitting box in the editor, scaled like Calculate and shifted to match the
	/// text anchor.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		Vector2 scale = Scale();
		Vector3 offset = new Vector3(0f, 0f, 0f);
		TextMesh mesh = GetComponent<TextMesh>();
		float height = 1f;
		float w = W * scale.x;
		float h = height * scale.y;
		Gizmos.color = new Color(1f, 1f, 0f, 1f);
		if (mesh.anchor == TextAnchor.UpperLeft || mesh.anchor == TextAnchor.MiddleLeft || mesh.anchor == TextAnchor.LowerLeft)
		{
			offset.x = w / 2f;
		}
		else if (mesh.anchor == TextAnchor.UpperRight || mesh.anchor == TextAnchor.MiddleRight || mesh.anchor == TextAnchor.LowerRight)
		{
			offset.x = (0f - w) / 2f;
		}
		if (mesh.anchor == TextAnchor.UpperLeft || mesh.anchor == TextAnchor.UpperCenter || mesh.anchor == TextAnchor.UpperRight)
		{
			offset.y = (0f - h) / 2f;
		}
		if (mesh.anchor == TextAnchor.LowerLeft || mesh.anchor == TextAnchor.LowerCenter || mesh.anchor == TextAnchor.LowerRight)
		{
			offset.y = h / 2f;
		}
		Gizmos.DrawWireCube(base.transform.position + offset, new Vector3(w, h, 0.1f));
	}

	protected float GetCharWidth(char c, bool restoreOldText)
	{
		if (dictCharWidth.ContainsKey(c))
		{
			return (float)dictCharWidth[c];
		}
		// With restoreOldText false the mesh is left showing the last measured character.
		string oldText = "";
		if (restoreOldText)
		{
			oldText = textMesh.text;
		}
		float width;
		// A space is measured as the width of "a a" minus two widths of "a".
		if (c == ' ')
		{
			Renderer textRenderer = textMesh.GetComponent<Renderer>();
			textMesh.text = "a";
			float charWidth = textRenderer.bounds.size.x;
			textMesh.text = "a a";
			width = textRenderer.bounds.size.x - 2f * charWidth;
		}
		else
		{
			textMesh.text = string.Empty + c;
			width = textMesh.GetComponent<Renderer>().bounds.size.x;
		}
		dictCharWidth.Add(c, width);
		if (restoreOldText)
		{
			textMesh.text = oldText;
		}
		return width;
	}

	/// <summary>
	/// Sums the cached character widths and skips whole &lt;...&gt; tags when richText is on; only
	/// the last character may restore the old text.
	/// </summary>
	protected float GetTextWidth(string txt, bool restoreOldText)
	{
		float result = 0f;
		int i = 0;
		while (i < txt.Length)
		{
			while (i < txt.Length && textMesh.richText && txt[i] == '<')
			{
				while (i < txt.Length && txt[i] != '>')
				{
					i++;
				}
				i++;
				if (i >= txt.Length)
				{
					break;
				}
			}
			if (i >= txt.Length) break;
			result += GetCharWidth(txt[i], restoreOldText && i == txt.Length - 1);
			i++;
		}
		return result;
	}
}
