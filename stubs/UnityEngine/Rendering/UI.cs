// Stand-in for UnityEngine.UI (Unity UI): Graphic and Text, with the text's preferred size from the font width table.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;

		// Canvas units are font pixels; a text without a font has no size.
		public float preferredWidth => Size().x;
		public float preferredHeight => Size().y;
		Vector2 Size() => font == null ? Vector2.zero : Font.Measure(text, fontSize, 1f, true, 4);
	}
}
