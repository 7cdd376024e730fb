// Stand-in for UnityEngine (Unity engine): Font, CharacterInfo and text enums, with a simple glyph width table so text layout has sizes.
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public struct CharacterInfo
	{
		public int index;
		public int size;
		public FontStyle style;
		public int advance { get; set; }
		public int glyphWidth { get; set; }
		public int glyphHeight { get; set; }
		public int bearing { get; set; }
		public int minX { get; set; }
		public int maxX { get; set; }
		public int minY { get; set; }
		public int maxY { get; set; }
	}

	public class Font : Object
	{
		// Size of the built-in dynamic font (Arial) when a text asks for size 0.
		public const int DefaultSize = 16;
		static readonly Regex richTags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

		public Font() { }
		public Font(string name) { this.name = name; }

		public Material material { get; set; }
		public int fontSize { get; set; } = DefaultSize;
		public int lineHeight => LineHeight(fontSize);

		internal static int LineHeight(int size) => Mathf.RoundToInt(size * 1.15f);

		// Advance of a character in ems: CJK full width, narrow punctuation and space 0.3, anything else 0.6.
		internal static float Advance(char c)
		{
			if ((c >= 0x2E80 && c <= 0x9FFF) || (c >= 0xAC00 && c <= 0xD7AF) || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFF00 && c <= 0xFF60)) return 1f;
			if (" .,;:'!|il1I()[]`\"".IndexOf(c) >= 0) return 0.3f;
			return 0.6f;
		}

		public bool HasCharacter(char c) => !char.IsControl(c) && !char.IsSurrogate(c);

		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info) => GetCharacterInfo(ch, out info, 0, FontStyle.Normal);
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) => GetCharacterInfo(ch, out info, size, FontStyle.Normal);
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			int s = size > 0 ? size : fontSize;
			int adv = Mathf.RoundToInt(Advance(ch) * s);
			int h = ch == ' ' ? 0 : s;
			info = new CharacterInfo { index = ch, size = size, style = style, advance = adv, glyphWidth = ch == ' ' ? 0 : adv, glyphHeight = h,
				minX = 0, maxX = ch == ' ' ? 0 : adv, minY = 0, maxY = h };
			return HasCharacter(ch);
		}

		// Size in font pixels of a laid-out text: widest line and line count times the spaced line height.
		internal static Vector2 Measure(string text, int size, float lineSpacing, bool richText, int tabSize)
		{
			if (string.IsNullOrEmpty(text)) return Vector2.zero;
			if (richText) text = richTags.Replace(text, "");
			string[] lines = text.Split('\n');
			float width = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char c in line)
					w += c == '\t' ? tabSize * Advance(' ') : c == '\r' ? 0f : Advance(c);
				width = Mathf.Max(width, w * size);
			}
			float height = LineHeight(size) * (1f + (lines.Length - 1) * lineSpacing);
			return new Vector2(width, height);
		}
	}
}
