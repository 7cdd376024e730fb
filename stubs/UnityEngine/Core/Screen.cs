// Stand-in for UnityEngine (Unity engine): Screen, Display, Cursor, SystemInfo, QualitySettings and the clipboard as plain values of a 1920x1080 desktop.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		static readonly Resolution desktop = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static int width { get; private set; } = desktop.width;
		public static int height { get; private set; } = desktop.height;
		/// <summary>
		/// Always 96 here; Unity reports the display's real dpi.
		/// </summary>
		public static float dpi => 96f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static Rect safeArea => new Rect(0f, 0f, width, height);
		public static Resolution currentResolution => desktop;
		public static Resolution[] resolutions => new[]
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			desktop,
		};

		/// <summary>
		/// Width and height change at once here; Unity applies the switch when the frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public class Display
	{
		public int systemWidth => 1920;
		public int systemHeight => 1080;
		public static Display[] displays { get; } = { new Display() };
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceModel => "PC";
		// Stable per machine and user, as Unity's hardware-derived id.
		public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static int vSyncCount { get; set; } = 1;
		public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, names.Length - 1);
	}

	public static class GUIUtility
	{
		/// <summary>
		/// A plain string here; in Unity this reads and writes the operating system clipboard.
		/// </summary>
		public static string systemCopyBuffer { get; set; } = "";
	}
}
