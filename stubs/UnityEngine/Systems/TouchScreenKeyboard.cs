// Stand-in for UnityEngine (Unity engine): the on-screen keyboard. Not supported on this platform, but Open hands back a working
// keyboard that holds the text until the host closes it (InputHost.CloseKeyboard) or the game sets active = false.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress, NintendoNetworkAccount, Social, Search, DecimalPad, OneTimeCode }

	public class TouchScreenKeyboard
	{
		public enum Status { Visible, Done, Canceled, LostFocus }

		internal static TouchScreenKeyboard last;

		public static bool hideInput;
		public static bool isSupported => false;

		public string text;
		public Status status = Status.Visible;

		TouchScreenKeyboard(string text) { this.text = text ?? ""; }

		public bool active
		{
			get => status == Status.Visible;
			set
			{
				if (value) status = Status.Visible;
				else if (status == Status.Visible) status = Status.LostFocus;
			}
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true,
			bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return last = new TouchScreenKeyboard(text);
		}
	}
}
