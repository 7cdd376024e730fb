// Stand-in for UnityEngine (Unity engine): TextMesh, 3D text whose size (seen through its renderer's bounds) follows the text.
namespace UnityEngine
{
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public TextAlignment alignment { get; set; } = TextAlignment.Left;
		public Color color { get; set; } = Color.white;
		public float lineSpacing { get; set; } = 1f;
		public float tabSize { get; set; } = 4f;
		public FontStyle fontStyle { get; set; }
		public bool richText { get; set; } = true;
		public float offsetZ { get; set; }

		// Box of the text in local space: 10 font pixels make one unit at characterSize 1; the anchor places the origin on the box.
		internal Bounds LocalBounds()
		{
			int size = fontSize > 0 ? fontSize : font != null ? font.fontSize : Font.DefaultSize;
			Vector2 s = Font.Measure(text, size, lineSpacing, richText, (int)tabSize) * (characterSize / 10f);
			int col = (int)anchor % 3, row = (int)anchor / 3;
			var center = new Vector3(s.x * (0.5f - col * 0.5f), s.y * (row * 0.5f - 0.5f), offsetZ);
			return new Bounds(center, new Vector3(s.x, s.y, 0f));
		}
	}
}
